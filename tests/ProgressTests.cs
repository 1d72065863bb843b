// Game over (reward, experience, scores, panels), save and load, the console actions and debug
// keys, and the rules they rest on: CharacterMath's levels, rolls and
// level-ability bonuses, the first reward of a new player, and the save file (broken, reloaded).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// The character ID that a new, reset or unreadable save starts with, as the asserts against it
    /// show.
    /// </summary>
    static readonly Guid Starter = new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d");

    /// <summary>
    /// First throws if no character has this id.
    /// </summary>
    static Model_Character Saved(int id)
    {
        // GetAllCharacters reads the progression back from the save file.
        return DatabaseManager.Instance.GetAllCharacters().First(c => c.BallTypeID == id);
    }

    /// <summary>
    /// Starts a round of the debug build that ends at time up about 8 s after the click: it is
    /// shortened with ForceGameTimeLength and its score set with ForceFinalScore (the debug
    /// build's own settings) in place of a minute of play.
    /// </summary>
    static void PlayRoundToTimeUp(Game game, int score)
    {
        // Three seconds of round time. The 9 s wait passes time up, which comes about 8 s after
        // the click.
        Reg.Instance.ForceGameTimeLength = 3;
        Reg.Instance.ForceFinalScore = score;
        game.Run("click CharacterMapManager.ButtonLoadGameScene", "wait 9");
    }

    [Fact]
    public void GameOverRewardsExperienceScoresAndSaves()
    {
        using (var game = new Game(debug: true))
        {
            int week = UnityHelper.GetWeekOfYear();
            // Every character unlocked at level 5 (1294 experience), as after many rounds: the
            // reward can then only be bonus experience.
            game.ToMap(() =>
            {
                // The starter at index 0 also gets 1294 experience, which is level 5. Ids 1 to 15
                // take orders 1 to 15, so all 16 characters are unlocked.
                Reg.Instance.CharacterProgression[0].ExperienceGained = 1294;
                for (int id = 1; id < 16; id++) Game.Unlock(id, id, 1294);
                Reg.Instance.HighestScore = 100000;
                Reg.Instance.LastWeekOfYearHighScore = 120000;
                Reg.Instance.LastWeekOfYearHighScoreWasRecorded = week;
            });
            // This click comes before the mark, so any submit line found afterwards comes from the
            // round's end.
            game.Run("click Button_DisplayLeaderboard.ButtonLeaderboardClicked");
            int mark = game.Text.Length;
            PlayRoundToTimeUp(game, 150000);

            // Beam Cat's level bonus: level 5 adds 10% of the score, and the records take it.
            InterfaceManager ui = InterfaceManager.Instance;
            Assert.True(ui.GameOverPanel.gameObject.activeInHierarchy);
            // 150000 plus 10% is 165000. That beats both the 100000 best and this week's 120000,
            // so the best, the weekly best, the last score and the leaderboard all take 165000.
            Assert.Equal(165000, Reg.Instance.HighestScore);
            Assert.True(Reg.Instance.PlayerSetNewHighScore);
            Assert.Equal(165000, Reg.Instance.LastWeekOfYearHighScore);
            Assert.Equal(165000, Reg.Instance.LastRoundScore);
            Assert.Contains(game.Text.Substring(mark).Split('\n'), l => l.StartsWith("leaderboard submit ") && l.EndsWith(" 165000"));

            game.Run("wait 10");
            // The bonus text shows 165000 - 150000 = 15,000. A score of 165000 falls in tier 2
            // (100000 to 200000), whose name is VERY GOOD.
            Assert.Equal("+15,000 EXTRA SCORE", ui.LevelAbilityBonusText.text);
            Assert.Equal(165000, Reg.Instance.CurrentScore);
            Assert.True(ui.PreUnlockPanel.gameObject.activeInHierarchy);
            Assert.Equal("VERY GOOD", ui.PreUnlockRewardQuality.text);
            Assert.True(ui.PreUnlockCloseButton.gameObject.activeInHierarchy);

            game.Run("click InterfaceManager.ButtonPreUnlockClicked");
            // Bonus experience: 50 x level 5 of the rolled character, plus 165 for the score.
            Assert.True(ui.PostUnlockExperiencePanel.gameObject.activeInHierarchy);
            Assert.False(ui.PostUnlockCharacterPanel.gameObject.activeInHierarchy);
            // At level 5 the bonus is 50 x 5 = 250, plus 165000 / 1000 = 165 from the score, for
            // 415 in all. The starter goes from 1294 to 1294 + 415 = 1709, and the progression
            // still holds 16 entries because nothing new was unlocked.
            Assert.Equal("415", ui.PostUnlockExperienceAmount.text);
            Assert.Equal(16, Reg.Instance.CharacterProgression.Count);
            Assert.Equal(1709, Saved(0).ExperienceGained);
            // The round's other characters get a tenth; the rest nothing.
            foreach (Model_Character c in DatabaseManager.Instance.GetAllCharacters().Where(c => c.BallTypeID != 0))
            {
                // Characters in the round get 415 / 10 = 41 after truncation, so 1294 + 41 = 1335.
                // Every other character stays at 1294.
                Assert.Equal(Reg.Instance.UniqueBallTypesInLevel.Contains(c.BallTypeID) ? 1335 : 1294, c.ExperienceGained);
            }

            game.Run("click InterfaceManager.ButtonPostUnlockClicked");
            Assert.True(ui.CharacterExperiencePanel.gameObject.activeInHierarchy);
            // Counts the active listings directly under the experience folder.
            Assert.Equal(5, EngineHost.SceneObjects.Count(o => o.transform.parent == ui.CharacterExperienceListingsFolder
                && o.activeSelf && o.GetComponent<CharacterExperienceListing>() != null));

            // The records survive a restart, so game over saved them.
            game.Restart();
            game.Run("wait 4");
            Assert.Equal(165000, Reg.Instance.HighestScore);
            Assert.Equal(165000, Reg.Instance.LastWeekOfYearHighScore);
        }
    }

    [Fact]
    public void FirstRewardIsANewCharacterAndOldRecordsFollowTheirRules()
    {
        using (var game = new Game(debug: true))
        {
            int week = UnityHelper.GetWeekOfYear();
            // The new player has only the starter. The 500000 best is far above the round's score,
            // and the 999999 weekly best belongs to another week.
            game.ToMap(() =>
            {
                Reg.Instance.HighestScore = 500000;
                Reg.Instance.LastWeekOfYearHighScore = 999999;
                Reg.Instance.LastWeekOfYearHighScoreWasRecorded = week % 52 + 1;
            });
            int mark = game.Text.Length;
            PlayRoundToTimeUp(game, 20000);
            game.Run("wait 10", "click InterfaceManager.ButtonPreUnlockClicked");

            InterfaceManager ui = InterfaceManager.Instance;
            // A new player's first reward is a new character: a second entry, not the starter, at
            // order 1 with 1 experience.
            Assert.Equal(2, Reg.Instance.CharacterProgression.Count);
            Reg.CharacterProgress unlocked = Reg.Instance.CharacterProgression[1];
            Assert.NotEqual(Starter, unlocked.CharacterGUID);
            Assert.Equal(1, unlocked.UnlockOrder);
            Assert.Equal(1, unlocked.ExperienceGained);
            Assert.True(ui.PostUnlockCharacterPanel.gameObject.activeInHierarchy);
            Assert.False(ui.PostUnlockExperiencePanel.gameObject.activeInHierarchy);
            // The panel shows the name looked up in the character table by the unlocked
            // character's GUID.
            Assert.Equal(new TableData_Characters().LocalData.First(c => c.CharacterSaveFileKey == unlocked.CharacterGUID).Name, ui.PostUnlockCharacterName.text);
            // No bonus experience: only score / 1000.
            Assert.Equal(20, Saved(0).ExperienceGained);
            // Below the best score: kept, no popup, nothing submitted.
            Assert.Equal(500000, Reg.Instance.HighestScore);
            // The 20000 score stays below the 500000 best, so there is no new-high-score popup and
            // nothing is submitted.
            Assert.False(Reg.Instance.PlayerSetNewHighScore);
            Assert.DoesNotContain(game.Text.Substring(mark).Split('\n'), l => l.StartsWith("leaderboard submit"));
            // A weekly best from another week gives way to this round's score, with Beam Cat's 2%.
            Assert.Equal(20400, Reg.Instance.LastWeekOfYearHighScore);
            // The other week's 999999 gives way even though it is larger than 20400, and the
            // recorded week becomes the current one.
            Assert.Equal(week, Reg.Instance.LastWeekOfYearHighScoreWasRecorded);
        }
    }

    [Fact]
    public void SaveSurvivesRestartBrokenFileResetsAndResetDataClears()
    {
        using (var game = new Game())
        {
            game.Run("wait 4");
            // Progress as a player would make it, saved through the game.
            Reg.Instance.Tutorial_Enabled = false;
            Reg.Instance.HighestScore = 777;
            Reg.Instance.SoundEnabled = false;
            Game.Unlock(6, 1, 50);
            Reg.Instance.CurrentCharacterID = Game.Key(6);
            // Save writes all of these values, and the restart reads them back.
            Reg.Instance.Save();

            game.Restart();
            game.Run("wait 4");
            Assert.Equal(777, Reg.Instance.HighestScore);
            Assert.False(Reg.Instance.SoundEnabled);
            Assert.False(Reg.Instance.Tutorial_Enabled);
            Assert.Equal(Game.Key(6), Reg.Instance.CurrentCharacterID);
            Assert.Equal(50, Reg.Instance.CharacterProgression.Single(p => p.CharacterGUID == Game.Key(6)).ExperienceGained);

            // Overwrites the save with 4000 bytes that are not a save file. The restart then falls
            // back to the defaults: score 0, tutorial on, and only the starter, who is also the
            // chosen character.
            File.WriteAllBytes(Path.Combine(game.DataDir, "GameSaveData.dat"), Enumerable.Repeat((byte)0xAB, 4000).ToArray());
            game.Restart();
            game.Run("wait 4");
            Assert.Equal(0, Reg.Instance.HighestScore);
            Assert.True(Reg.Instance.Tutorial_Enabled);
            Assert.Equal(Starter, Reg.Instance.CurrentCharacterID);
            Assert.Equal(new[] { Starter }, Reg.Instance.CharacterProgression.Select(p => p.CharacterGUID));

            // The rewritten file loads again; then reset data from the round's options.
            Reg.Instance.Tutorial_Enabled = false;
            // After that reset, a newly written save loads normally again.
            Reg.Instance.HighestScore = 42;
            Game.Unlock(6, 1, 50);
            Reg.Instance.Save();
            game.Restart();
            game.Run("wait 4");
            Assert.Equal(42, Reg.Instance.HighestScore);
            Assert.Equal(2, Reg.Instance.CharacterProgression.Count);

            // The second Play click is on the map's button. Reset data in the round's options,
            // once confirmed, returns to the main menu with the defaults back in place.
            game.Run("click MainMenuManager.ButtonLoadGameScene", "wait 3", "click CharacterMapManager.ButtonLoadGameScene", "wait 3",
                "click Panel_Options.ShowOptionsPanel", "click Panel_Options.Button_ResetData",
                "click Panel_ConfirmationWindow.OnConfirmButtonClick", "wait 4");
            Assert.Equal("scene MainMenuScene", game.Lines.Last(l => l.StartsWith("scene ")));
            Assert.Equal(0, Reg.Instance.HighestScore);
            Assert.True(Reg.Instance.Tutorial_Enabled);
            Assert.Single(Reg.Instance.CharacterProgression);
        }
    }

    [Fact]
    public void ConsoleActionsAndDebugKeys()
    {
        using (var game = new Game(debug: true))
        {
            game.ToMap();
            // Key U unlocks every character, and each gets an order of its own.
            game.Run("key U");
            Assert.Equal(16, Reg.Instance.CharacterProgression.Select(p => p.UnlockOrder).Distinct().Count());
            Assert.True(DatabaseManager.Instance.GetAllCharacters().All(c => c.IsUnlocked));
            // Key R resets progress to the starter alone and reloads the main menu.
            game.Run("key R", "wait 4");
            Assert.Equal("scene MainMenuScene", game.Lines.Last(l => l.StartsWith("scene ")));
            Assert.Single(Reg.Instance.CharacterProgression);

            // The round's keys.
            game.ToMap();
            game.Run("click CharacterMapManager.ButtonLoadGameScene", "wait 3", "key U");
            Assert.True(DatabaseManager.Instance.GetAllCharacters().All(c => c.IsUnlocked));
            game.Run("key R");
            Assert.Single(Reg.Instance.CharacterProgression);
            Assert.Single(DatabaseManager.Instance.GetAllCharacters(), c => c.IsUnlocked);

            // The console's actions on the map.
            game.Run("click InterfaceManager.ButtonSceneLoadMap", "wait 3");
            ExperienceProgressBar bar = CharacterMapManager.Instance.CharacterExperienceBar;
            // 500 experience lies between 324 and 728, so the bar shows level 3.
            game.Run("click ConsoleActions.UpdateXP 500", "wait 2");
            Assert.Equal(500, Reg.Instance.CharacterProgression[0].ExperienceGained);
            Assert.Equal("3/30", bar.CurrentLevelText.text);
            // Kept: the info panel reads the characters again from the save.
            game.Run("click CharacterMapIcon_0.ButtonShowCharacterInfoPanel");
            Assert.Equal("3/30", EngineHost.SceneObjects.Select(o => o.GetComponent<CharacterInfoPanel>()).First(c => c != null).ExperienceProgressBar.CurrentLevelText.text);
            // Experience set back to 0 is level 1.
            game.Run("click ConsoleActions.ResetXP", "wait 2");
            Assert.Equal(0, Reg.Instance.CharacterProgression[0].ExperienceGained);
            Assert.Equal("1/30", bar.CurrentLevelText.text);

            // After the reset only the starter holds order 0, so this unlock takes order 1.
            game.Run("click ConsoleActions.UnlockCharacterByID 5");
            Assert.True(Saved(5).IsUnlocked);
            Assert.Equal(1, Reg.Instance.CharacterProgression.Single(p => p.CharacterGUID == Game.Key(5)).UnlockOrder);
            // The random unlock takes the next free order, 2.
            game.Run("click ConsoleActions.UnlockRandomCharacter");
            Assert.Equal(3, DatabaseManager.Instance.GetAllCharacters().Count(c => c.IsUnlocked));
            Assert.Equal(new[] { 0, 1, 2 }, Reg.Instance.CharacterProgression.Select(p => p.UnlockOrder).OrderBy(o => o));

            game.Run("click ConsoleActions.UnlockAllCharacters");
            Assert.True(DatabaseManager.Instance.GetAllCharacters().All(c => c.IsUnlocked));
            // Every character once, each on its own icon.
            Assert.Equal(16, Reg.Instance.CharacterProgression.Count);
            Assert.Equal(Enumerable.Range(0, 16), Reg.Instance.CharacterProgression.Select(p => p.UnlockOrder).OrderBy(o => o));
        }
    }

    [Fact]
    public void CharacterMathLevelsProgressAndBoostTiers()
    {
        var math = new CharacterMath();
        // Level n is reached at GetExperiencePointsFromLevel(n - 1): 81 experience is level 2, and
        // 324 is level 3.
        Assert.Equal(new[] { 0, 81, 324, 728 }, new[] { 0, 1, 2, 3 }.Select(math.GetExperiencePointsFromLevel));
        // The level stops at 30 from 68037 experience on.
        Assert.Equal(new[] { 1, 1, 2, 2, 3, 29, 30, 30 }, new[] { 0, 80, 81, 323, 324, 68036, 68037, 999999 }.Select(math.GetLevelFromExperience));
        // Progress is truncated. 100 experience gives (100 - 81) / (324 - 81) = 19 / 243, about
        // 7.8%, so 7; 323 gives 242 / 243, so 99. Negative experience gives 0, and the top level
        // gives 100.
        Assert.Equal(new[] { 0, 0, 7, 99, 100 }, new[] { -50, 0, 100, 323, 68037 }.Select(math.GetPercentageOfCurrentLevelProgress));
        // 100000 and 200000 both fall in tier 2, and 200001 begins tier 3. Any score above 400000
        // gives tier 5.
        Assert.Equal(new[] { 1, 2, 2, 3, 3, 4, 5 }, new[] { 99999, 100000, 200000, 200001, 300000, 400000, 400001 }.Select(math.GetUnlockBoostIntFromScore));
        // Tiers 0 and 1 share GOOD, and any tier of 5 or more reads INCREDIBLE.
        Assert.Equal(new[] { "GOOD", "GOOD", "VERY GOOD", "GREAT", "AMAZING", "INCREDIBLE", "INCREDIBLE" }, new[] { 0, 1, 2, 3, 4, 5, 9 }.Select(math.GetUnlockBoostTextFromInt));
        // 324 experience is level 3, so the bonus is 50 x 3 = 150.
        Assert.Equal(150, math.GetBonusExperienceFromLevel(324));
        // The score is divided by 1000 and truncated: 12345 gives 12.
        Assert.Equal(12, math.GetExperienceFromGameScore(12345));

        Model_Character cat = new TableData_Characters().LocalData[0];
        // The descriptions change with the ability's tier: level 9 (6552 experience) has the first,
        // level 10 the second, level 20 the third.
        Assert.Equal(new[] { cat.DescriptionLevel1, cat.DescriptionLevel2, cat.DescriptionLevel3 },
            new[] { 6552, 6553, 29205 }.Select(xp => { cat.ExperienceGained = xp; return math.GetAbilityDescriptionFromLevel(cat); }));
    }

    [Fact]
    public void RollItemUnlockChancesFollowTheScore()
    {
        // Seed 7 fixes the rolls, so the share checks repeat from run to run.
        using (var game = new Game(seed: 7))
        {
            game.Run("wait 4");
            var math = new CharacterMath();
            Func<int, int[]> roll = score =>
            {
                Reg.Instance.CurrentScore = score;
                // Each score is rolled 4000 times against the current score.
                return Enumerable.Range(0, 4000).Select(i => math.RollItemUnlockChances()).ToArray();
            };
            // No score, no reward; a huge score always the rarest.
            Assert.All(roll(0), r => Assert.Equal(0, r));
            // A huge score gives the rarest tier on every roll.
            Assert.All(roll(100000000), r => Assert.Equal(5, r));

            // At 100000 the tiers' shares in hundredths of a percent are 210 mythic, 550 legendary,
            // 1125 epic, 2250 rare, 4400 normal, out of 10001; each threshold adds the rarer ones'.
            int[] rolls = roll(100000);
            // Tier 0's share is 10001 - 4400 - 2250 - 1125 - 550 - 210 = 1466.
            double[] expected = { 1466, 4400, 2250, 1125, 550, 210 };
            for (int tier = 0; tier <= 5; tier++)
            {
                double share = rolls.Count(r => r == tier) / 4000.0;
                // Each share may miss by 0.025 either way, which is about 100 of the 4000 rolls.
                Assert.InRange(share, expected[tier] / 10001 - 0.025, expected[tier] / 10001 + 0.025);
            }
        }
    }

    [Fact]
    public void LevelAbilityBonusesFollowTheCurrentCharactersBonusType()
    {
        using (var game = new Game())
        {
            game.Run("wait 4");
            var math = new CharacterMath();
            // As GameManager sets it for a round.
            Reg.Instance.CharacterLevelAbilitiesEnabled = true;
            Reg.Instance.CurrentScore = 10000;
            Func<int, int, int[]> bonuses = (type, experience) =>
            {
                // Takes the first character with the given bonus type, sets its experience on that
                // model, and makes it current for the CharacterMath calls.
                Model_Character c = DatabaseManager.Instance.GetAllCharacters(false).First(q => q.LevelBonusType == type);
                c.ExperienceGained = experience;
                Reg.Instance.CurrentCharacter = c;
                return new[] { math.GetGameScoreWithLevelAbility(), math.GetGameTimeWithLevelAbility(),
                    math.GetLargeBallChanceWithLevelAbility(), math.GetBombChanceWithLevelAbility() };
            };
            // Levels: 0 xp = 1, 1294 = 5, 3965 = 8, 30738 = 20.
            Assert.Equal(new[] { 1000, 0, 0, 0 }, bonuses(0, 1294));
            // Type 0 at level 5 adds 10% of 10000, which is 1000, to the score. Type 1 adds only
            // to the time: 1 at level 1 and 4 at level 8.
            Assert.Equal(new[] { 0, 1, 0, 0 }, bonuses(1, 0));
            Assert.Equal(new[] { 0, 4, 0, 0 }, bonuses(1, 3965));
            Assert.Equal(new[] { 0, 0, 1, 0 }, bonuses(2, 0));
            // Type 2 raises only the large-ball chance: 1 at level 1 and 7 at level 20.
            Assert.Equal(new[] { 0, 0, 7, 0 }, bonuses(2, 30738));
            Assert.Equal(new[] { 0, 0, 0, 1 }, bonuses(3, 0));
            // Type 3 raises only the bomb chance: 1 at level 1 and 3 at level 20.
            Assert.Equal(new[] { 0, 0, 0, 3 }, bonuses(3, 30738));

            // With level abilities off, every bonus is 0, even for a type 0 character at level 5.
            Reg.Instance.CharacterLevelAbilitiesEnabled = false;
            Assert.Equal(new[] { 0, 0, 0, 0 }, bonuses(0, 1294));
        }
    }

    [Fact]
    public void LoadCharacterProgressionReadsOnlyTheSavedProgression()
    {
        using (var game = new Game())
        {
            game.Run("wait 4");
            // No save file yet: the defaults stay.
            Reg.Instance.LoadCharacterProgression();
            // With no save file yet, the progression keeps its single default entry.
            Assert.Single(Reg.Instance.CharacterProgression);

            // The second entry is saved here; the later unlock is not.
            Game.Unlock(3, 1);
            Reg.Instance.Save();
            // Unsaved: a third unlock and a new best score.
            Game.Unlock(4, 2);
            Reg.Instance.HighestScore = 321;
            // GetAllCharacters reads from the file, so the unsaved unlock of 4 does not show, and
            // the unsaved best score lives only in memory.
            Assert.False(DatabaseManager.Instance.GetAllCharacters().First(c => c.BallTypeID == 4).IsUnlocked);
            Assert.Equal(2, Reg.Instance.CharacterProgression.Count);
            Assert.Equal(321, Reg.Instance.HighestScore);

            // A broken file throws here; Load resets it and writes a good one.
            string file = Path.Combine(game.DataDir, "GameSaveData.dat");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4, 5 });
            // Five bytes are not a valid save, so reading the progression throws.
            Assert.ThrowsAny<Exception>(() => Reg.Instance.LoadCharacterProgression());
            // Load recovers by resetting and writing a good file, after which the progression
            // reads back as the starter alone.
            Reg.Instance.Load();
            Reg.Instance.LoadCharacterProgression();
            Assert.Equal(new[] { Starter }, Reg.Instance.CharacterProgression.Select(p => p.CharacterGUID));
        }
    }
}
