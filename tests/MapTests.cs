// The main menu's Play, Facebook and Twitter buttons, the map, the character info panel, the score
// panel, the new-high-score popup, the rate prompt, the map's Play, the leaderboard button, and the
// rule that map icons are filled by UnlockOrder to ButtonOrderID.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Finds the icon whose ButtonOrderID equals the given slot, the slot that a character's
    /// UnlockOrder fills. First throws when no icon has that order, so a wrong slot fails the test
    /// at once instead of yielding null.
    /// </summary>
    static Button_ShowCharacterInfo Icon(int order)
    {
        return EngineHost.SceneObjects.Select(o => o.GetComponent<Button_ShowCharacterInfo>()).First(b => b != null && b.ButtonOrderID == order);
    }

    static string IconSprite(int order)
    {
        // Reads the Image on the icon's child named "Sprite". Asserts compare sprites by name, and
        // a missing sprite comes back as null rather than throwing here.
        Sprite s = Icon(order).transform.Find("Sprite").GetComponent<Image>().sprite;
        return s != null ? s.name : null;
    }

    static int[] ActiveIcons()
    {
        // Checks slots 0 to 15 and keeps those whose icon is active in the hierarchy. A gap in the
        // unlock orders shows as a missing number: orders 0, 1 and 3 give { 0, 1, 3 }.
        return Enumerable.Range(0, 16).Where(i => Icon(i).gameObject.activeInHierarchy).ToArray();
    }

    static T Find<T>() where T : Component
    {
        // Returns the T on the first scene object that has one. First throws when no object
        // carries a T.
        return EngineHost.SceneObjects.Select(o => o.GetComponent<T>()).First(c => c != null);
    }

    /// <summary>
    /// The lines printed since the output had that length.
    /// </summary>
    static string[] Since(Game game, int mark)
    {
        // mark is a length of game.Text taken earlier, so only output written after it is split.
        // Trailing carriage returns are cut so lines compare the same with either line ending.
        // Output that ends in a newline leaves an empty last element.
        return game.Text.Substring(mark).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
    }

    static string LastScene(Game game)
    {
        // Last throws if no scene line has been printed yet.
        return game.Lines.Last(l => l.StartsWith("scene "));
    }

    /// <summary>
    /// Plays a round of the debug build to time up, then goes through the reward panels and back
    /// to the map. The round is shortened with ForceGameTimeLength and its score set with
    /// ForceFinalScore, the debug build's own settings, in place of a minute of play.
    /// </summary>
    static void PlayRoundBackToMap(Game game, int score)
    {
        // A three-second round. The 20 s wait is longer than the 9 s plus 10 s that ProgressTests
        // waits before the pre-unlock panel is up, so the clicks reach the pre-unlock, post-unlock
        // and map buttons in that order.
        Reg.Instance.ForceGameTimeLength = 3;
        Reg.Instance.ForceFinalScore = score;
        game.Run("click CharacterMapManager.ButtonLoadGameScene", "wait 20",
            "click InterfaceManager.ButtonPreUnlockClicked", "click InterfaceManager.ButtonPostUnlockClicked",
            "click InterfaceManager.ButtonSceneLoadMap", "wait 2");
    }

    [Fact]
    public void MainMenuPlayGoesToTheTutorialRoundOrTheMap()
    {
        using (var game = new Game())
        {
            // This first Game is not the debug build. Each social button prints its url line, and
            // the main menu's Play ends in GameScene with TutorialStep above 0, so it starts the
            // tutorial round.
            game.Run("wait 4", "click MainMenuManager.ButtonClickedFacebook", "click MainMenuManager.ButtonClickedTwitter",
                "click MainMenuManager.ButtonLoadGameScene", "wait 2");
            Assert.Contains("url https://www.facebook.com/examplestudio", game.Lines);
            Assert.Contains("url https://twitter.com/examplestudio", game.Lines);
            Assert.Contains("music fade 0", game.Lines);
            Assert.Contains("ad banner", game.Lines);
            Assert.Equal("scene GameScene", LastScene(game));
            Assert.True(Reg.Instance.TutorialStep > 0);
        }
        // In the debug build the same start reaches the map, and no banner ad is shown on the way.
        using (var game = new Game(debug: true))
        {
            game.ToMap();
            Assert.Equal("scene CharacterMapScene", LastScene(game));
            Assert.DoesNotContain("ad banner", game.Lines);
        }
    }

    [Fact]
    public void MapShowsTheUnlockedCharactersAndTheCurrentOne()
    {
        using (var game = new Game())
        {
            // Frog Cat unlocked second with 400 experience (level 3, 18% on to level 4) and chosen.
            game.ToMap(() => { Game.Unlock(4, 1, 400); Reg.Instance.CurrentCharacterID = Game.Key(4); });

            // Only the starter at order 0 and the new unlock at order 1 are active. The arrow sits
            // on the chosen character's slot, not on the first slot.
            Assert.Equal(new[] { 0, 1 }, ActiveIcons());
            Assert.Equal("CharacterMapTilemap_0", IconSprite(0));
            Assert.Equal("CharacterMapTilemap_4", IconSprite(1));
            Assert.False(Icon(0).CurrentCharacterSelectedArrow.gameObject.activeSelf);
            Assert.True(Icon(1).CurrentCharacterSelectedArrow.gameObject.activeSelf);
            ExperienceProgressBar bar = CharacterMapManager.Instance.CharacterExperienceBar;
            // 400 experience lies between level 3's threshold of 324 and level 4's of 728.
            // Progress is (400 - 324) / (728 - 324) = 76 / 404, about 18.8%, shown truncated as
            // 18. "3/30" is the level over the cap of 30.
            Assert.Equal("3/30", bar.CurrentLevelText.text);
            Assert.Equal(18, bar.GetComponent<EnergyBar>().valueCurrent);
            // The count takes in both the starter and Frog Cat.
            Assert.Contains("Found: 2 of 16", CharacterMapManager.Instance.CatsumusCollectedText.text);
            Assert.Contains("ad show", game.Lines);

            // Polls in steps of 0.01 until either icon's sprite name starts with the blink prefix,
            // and gives up after 360 steps.
            bool blinked = false;
            for (int frame = 0; frame < 360 && !blinked; frame++)
            {
                game.Run("wait 0.01");
                blinked = new[] { 0, 1 }.Any(i => IconSprite(i).StartsWith("CharacterMapTilemap_Blink_"));
            }
            Assert.True(blinked, "no icon blinked within 6 s");
        }
    }

    [Fact]
    public void MapIconsFollowUnlockOrderNotSaveOrder()
    {
        using (var game = new Game())
        {
            // Saved out of order and with a gap: Monday Cat third (order 3), Cupcake Cat (viewed) second.
            game.ToMap(() =>
            {
                Game.Unlock(9, 3);
                Game.Unlock(2, 1, 0, true);
                Reg.Instance.CurrentCharacterID = Game.Key(9);
            });

            // No character holds order 2, so slot 2 stays inactive while slot 3 is shown. The
            // slots follow UnlockOrder, not the order in which the unlocks were written.
            Assert.Equal(new[] { 0, 1, 3 }, ActiveIcons());
            Assert.Equal("CharacterMapTilemap_2", IconSprite(1));
            Assert.Equal("CharacterMapTilemap_9", IconSprite(3));
            Assert.True(Icon(3).CurrentCharacterSelectedArrow.gameObject.activeSelf);
            // The new badge stays only on characters never viewed.
            Assert.True(Icon(3).transform.Find("IsNewPanel").gameObject.activeSelf);
            Assert.False(Icon(1).transform.Find("IsNewPanel").gameObject.activeSelf);
            // The view is scrolled so the current character's icon stands in the middle.
            Vector3 centre = Find<ScrollRect>().viewport.position;
            // Allows 0.01 world units between the viewport's position and the current icon's.
            Assert.True(Vector3.Distance(centre, Icon(3).transform.position) < 0.01f);
            // The selected effect is off here even though the arrow is on. The info panel test
            // shows that it turns on only after choosing through the panel.
            Assert.False(Icon(3).CharacterSelectedEffect.gameObject.activeSelf);
        }
    }

    [Fact]
    public void CharacterInfoPanelMarksViewedAndChoosesTheCharacter()
    {
        using (var game = new Game())
        {
            // Without the debug build, ConsoleActions is absent, so the click prints an error line
            // and unlocks nothing. Last skips empty lines because the output can end in a newline.
            game.ToMap(() => Game.Unlock(5, 1));
            // The console's actions are in a debug build only.
            game.Run("click ConsoleActions.UnlockCharacterByID 7");
            Assert.Equal("error no ConsoleActions", game.Lines.Last(l => l.Length > 0));

            // The second icon, tapped by name, is the unlocked character, never viewed.
            Assert.True(Icon(1).transform.Find("IsNewPanel").gameObject.activeSelf);
            // Opening the panel clears the new badge and saves ViewedOnce, which GetAllCharacters
            // then reads back from the file.
            game.Run("click CharacterMapIcon_1.ButtonShowCharacterInfoPanel", "wait 1");
            CharacterInfoPanel panel = Find<CharacterInfoPanel>();
            Assert.True(panel.gameObject.activeInHierarchy);
            Assert.Equal("Chicken Cat", panel.CharacterName.text);
            Assert.False(Icon(1).transform.Find("IsNewPanel").gameObject.activeSelf);
            // GetAllCharacters reads the progression back from the save file.
            Assert.True(DatabaseManager.Instance.GetAllCharacters().First(c => c.BallTypeID == 5).ViewedOnce);

            // Choosing closes the panel, sets CurrentCharacterID, and moves both the arrow and the
            // selected effect from slot 0 to slot 1.
            game.Run("click CharacterInfoPanel.ButtonChooseCharacter", "wait 1");
            Assert.False(panel.gameObject.activeInHierarchy);
            Assert.Equal(Game.Key(5), Reg.Instance.CurrentCharacterID);
            Assert.True(Icon(1).CurrentCharacterSelectedArrow.gameObject.activeSelf);
            Assert.True(Icon(1).CharacterSelectedEffect.gameObject.activeSelf);
            Assert.False(Icon(0).CurrentCharacterSelectedArrow.gameObject.activeSelf);

            // The round takes up the choice: both the current character and its ability type
            // follow the chosen ID.
            game.Run("click CharacterMapManager.ButtonLoadGameScene", "wait 3");
            Assert.Equal("Chicken Cat", Reg.Instance.CurrentCharacter.Name);
            Assert.IsType<ChickenCatAbility>(Reg.Instance.CurrentCharacterAbility);

            // The choice is still set after a restart, so choosing also saved it.
            game.Restart();
            game.Run("wait 4");
            Assert.Equal(Game.Key(5), Reg.Instance.CurrentCharacterID);
        }
    }

    [Fact]
    public void ScorePanelHighScorePopupAndRatePrompt()
    {
        using (var game = new Game(debug: true))
        {
            // week % 52 + 1 is a week other than the current one for any week from 1 to 52 (52
            // wraps to 1), so the saved weekly best counts as another week's.
            int week = UnityHelper.GetWeekOfYear();
            game.ToMap(() =>
            {
                Game.Unlock(2, 1);
                Game.Unlock(3, 2);
                Reg.Instance.HighestScore = 90000;
                // A weekly best from another week shows as 0.
                Reg.Instance.LastWeekOfYearHighScore = 80000;
                Reg.Instance.LastWeekOfYearHighScoreWasRecorded = week % 52 + 1;
            });
            CharacterMapManager map = CharacterMapManager.Instance;
            game.Run("click CharacterMapManager.ButtonOpenCurrentScorePanel", "wait 1");
            // The best score is shown with thousands separators. The weekly best shows 0 because
            // it was recorded in another week, and no round has been played yet, so the last score
            // is 0.
            Assert.Equal(new[] { "90,000", "0", "0" }, new[] { map.HighestScoreText.text, map.WeeklyHighestScoreText.text, map.LastScoreText.text });
            game.Run("click CharacterMapManager.ButtonCloseCurrentScorePanel");

            // 150000 plus Beam Cat's 2% is 153000, which beats the 90000 best, so the
            // new-high-score popup comes up.
            PlayRoundBackToMap(game, 150000);
            map = CharacterMapManager.Instance;
            Assert.True(map.HighScorePanel.gameObject.activeInHierarchy);
            // Beam Cat's level bonus (2% at level 1) counts in the best score.
            Assert.Equal("153,000", map.HighScoreText.text);
            // The rate prompt waits until the popup is hidden, so the asked flag is still false at
            // this point.
            Assert.False(Reg.Instance.PlayerHasBeenAskedToRateGame);

            game.Run("click CharacterMapManager.ButtonHideHighScorePanel", "wait 1");
            Assert.False(map.HighScorePanel.gameObject.activeInHierarchy);
            Assert.True(map.RateaGameContentPanel.gameObject.activeInHierarchy);
            Assert.True(Reg.Instance.PlayerHasBeenAskedToRateGame);

            // After the round all three records read 153,000: the new best, the weekly best
            // restarted for this week, and the last round.
            game.Run("click CharacterMapManager.ButtonClickedRateButton", "click CharacterMapManager.ButtonCloseRateGamePanel",
                "click CharacterMapManager.ButtonOpenCurrentScorePanel", "wait 1");
            Assert.Contains(game.Lines, l => l.StartsWith("url market://details?id="));
            Assert.False(map.RateaGameContentPanel.gameObject.activeInHierarchy);
            Assert.Equal(new[] { "153,000", "153,000", "153,000" }, new[] { map.HighestScoreText.text, map.WeeklyHighestScoreText.text, map.LastScoreText.text });
        }
    }

    [Fact]
    public void RateAndShareButtonsMarkThePlayerAskedAndSave()
    {
        using (var game = new Game())
        {
            game.ToMap();
            // Clearing the flag in memory and then loading again shows that the rate click saved
            // the flag as true.
            game.Run("click CharacterMapManager.ButtonClickedRateButton");
            Assert.Contains(game.Lines, l => l.StartsWith("url market://details?id="));
            Reg.Instance.PlayerHasBeenAskedToRateGame = false;
            Reg.Instance.Load();
            Assert.True(Reg.Instance.PlayerHasBeenAskedToRateGame);

            // A player not asked yet, for the share button.
            Reg.Instance.PlayerHasBeenAskedToRateGame = false;
            // The false value is saved, so the next Load would bring back false unless the share
            // click saves true.
            Reg.Instance.Save();
            game.Run("click CharacterMapManager.ButtonClickedShareButton");
            Assert.Contains(game.Lines, l => l.StartsWith("url https://www.facebook.com/"));
            Reg.Instance.PlayerHasBeenAskedToRateGame = false;
            Reg.Instance.Load();
            Assert.True(Reg.Instance.PlayerHasBeenAskedToRateGame);
        }
    }

    [Fact]
    public void MapPlayGoesToTheRound()
    {
        using (var game = new Game())
        {
            game.ToMap();
            // Only output after this mark is checked, so ad or music lines printed on the way to
            // the map cannot satisfy the asserts.
            int mark = game.Text.Length;
            game.Run("click CharacterMapManager.ButtonLoadGameScene", "wait 3");
            string[] after = Since(game, mark);
            Assert.Contains("ad hide", after);
            Assert.Contains("music fade 0", after);
            Assert.Equal("scene GameScene", LastScene(game));
            Assert.NotNull(GameManager.Instance);
            // Three seconds after the click, the round has started and reports itself running.
            Assert.True(Reg.Instance.GameRunning);
        }
    }

    [Fact]
    public void LeaderboardButtonSignsInAndShowsTheBoard()
    {
        using (var game = new Game())
        {
            game.ToMap();
            // Stands for a player not yet signed in; each click loads the boards once.
            typeof(GooglePlayConnection).GetProperty("State").SetValue(null, GPConnectionState.STATE_DISCONNECTED);
            int loads = 0;
            Action<GooglePlayResult> loaded = r => loads++;
            // Counts ActionLeaderboardsLoaded events. The handler is removed again before the
            // final count is read.
            GooglePlayManager.ActionLeaderboardsLoaded += loaded;
            game.Run("click Button_DisplayLeaderboard.ButtonLeaderboardClicked");
            // A single click while disconnected both connects and loads the boards exactly once.
            Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
            Assert.Equal(1, loads);
            // A best score of 0 is not submitted.
            Assert.Equal(new[] { "show" }, game.Lines.Where(l => l.StartsWith("leaderboard ")).Select(l => l.Split(' ')[1]));

            // Stands for a best score from earlier rounds.
            Reg.Instance.HighestScore = 4321;
            // The mark leaves out the first click's lines, so board holds only the second click's
            // output: the submit line first, then the show line.
            int mark = game.Text.Length;
            game.Run("click Button_DisplayLeaderboard.ButtonLeaderboardClicked");
            string[] board = Since(game, mark).Where(l => l.StartsWith("leaderboard ")).ToArray();
            Assert.Equal(2, board.Length);
            Assert.StartsWith("leaderboard submit ", board[0]);
            Assert.EndsWith(" 4321", board[0]);
            Assert.StartsWith("leaderboard show ", board[1]);
            GooglePlayManager.ActionLeaderboardsLoaded -= loaded;
            Assert.Equal(2, loads);
        }
    }
}
