// Fever mode. Points from a finger line charge the ability button; pressing it when full
// runs the current character's ability (each of the 14 ability classes characters use) and ends
// fever mode. Rules: the button stays shut until charged; the ability's tier follows the
// character's level (SetAbilityLevel: below 10 tier 1, 10 to 19 tier 2, 20 and up tier 3).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    /// <summary>
    /// Starts a normal round with the character of that ball type at that level, set through the
    /// save as a player reaching it would.
    /// </summary>
    static void ToRound(Game game, int ballTypeId, int level = 1)
    {
        game.ToRound(() =>
        {
            Guid key = Game.Key(ballTypeId);
            if (!Reg.Instance.CharacterProgression.Any(p => p.CharacterGUID == key))
            {
                Game.Unlock(ballTypeId, 1);
            }
            Reg.Instance.CharacterProgression.First(p => p.CharacterGUID == key).ExperienceGained =
                level > 1 ? new CharacterMath().GetExperiencePointsFromLevel(level - 1) : 0;
            Reg.Instance.CurrentCharacterID = key;
        });
    }

    /// <summary>
    /// The first active object's component of that type.
    /// </summary>
    static T Live<T>() where T : Component
    {
        return EngineHost.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    static List<GameBall> Balls()
    {
        return GameObject.FindGameObjectsWithTag("GameBall").Select(o => o.GetComponent<GameBall>()).ToList();
    }

    /// <summary>
    /// Drags a finger through three touching balls of one colour and lets go, then waits for the
    /// line to clear. The balls are placed below the crowded spawn point through the game's own
    /// API (as the tutorial places its balls), so no other ball lies between them.
    /// </summary>
    static void DrawLine(Game game, int ballType)
    {
        for (int i = 0; i < 3; i++)
        {
            GameManager.Instance.CreateGameBallObject(new Vector2(-2.4f + 0.6f * i, -1.8f), ballType, ballType).SetActive(true);
            Reg.Instance.NumberOfBalls++;
        }
        game.Run("wait 0.1", "down -2.4 -1.8", "move -1.8 -1.8", "move -1.2 -1.8", "up", "wait 1.5");
    }

    [Theory]
    [InlineData(0)] [InlineData(1)] [InlineData(2)] [InlineData(3)] [InlineData(4)] [InlineData(5)] [InlineData(6)]
    [InlineData(7)] [InlineData(8)] [InlineData(9)] [InlineData(10)] [InlineData(11)] [InlineData(12)] [InlineData(13)]
    public void LinePointsChargeTheButtonAndPressingItRunsTheCharactersAbilityToItsEnd(int ballTypeId)
    {
        using (var game = new Game())
        {
            ToRound(game, ballTypeId);
            Type ability = new TableData_Characters().LocalData.First(q => q.BallTypeID == ballTypeId).AbilityType;
            Assert.IsType(ability, Reg.Instance.CurrentCharacterAbility);

            // One line's points fill the button: the activation amount is lowered before the line
            // (a real round needs 50000 points).
            Reg.Instance.FeverScoreActivationAmount = 300;
            DrawLine(game, ballTypeId);
            var button = Live<Button_CharacterAbility>();
            Assert.True(button.ButtonEnabledEffectTransform.gameObject.activeSelf, "a full charge enables the button");

            // The line's combo runs out first, so the ability's own combo shows.
            for (int i = 0; i < 12 && Reg.Instance.CurrentComboCounter > 0; i++) game.Run("wait 0.5");
            int score = Reg.Instance.CurrentScore, combo = Reg.Instance.CurrentComboCounter;
            float time = Reg.Instance.CurrentTime;
            var before = Balls().Where(b => b.gameObject.activeInHierarchy).ToList();
            var types = before.ToDictionary(b => b, b => b.GetBallType());
            int large = before.Count(b => b.IsLargeBall());
            game.Run("click Button_CharacterAbility.ButtonAbilityActivated");
            Assert.True(Reg.Instance.FeverModeActive);

            // Watch the ability frame by frame until it ends fever mode.
            bool clockFrozen = false, starSeen = false;
            for (int i = 0; i < 150 && Reg.Instance.FeverModeActive; i++)
            {
                game.Run("wait 0.1");
                clockFrozen |= !Reg.Instance.GameClockEnabled && Reg.Instance.FeverModeActive;
                starSeen |= Live<StarThinker>() != null;
            }
            Assert.False(Reg.Instance.FeverModeActive, "the ability never finished");
            float timeAtEnd = Reg.Instance.CurrentTime;
            // Balls released at the end score, and chased balls leave, a little later.
            game.Run("wait 1.5");

            switch (ballTypeId)
            {
                case 0: case 1: case 2: case 11: case 12:
                    // Beam, magic blast, cupcake, ninja and bite attacks clear balls for points.
                    Assert.True(Reg.Instance.CurrentScore > score, "no balls cleared");
                    break;
                case 3:
                    Assert.Equal(combo + 4, Reg.Instance.CurrentComboCounter);
                    break;
                case 4:
                    Assert.Contains(before, b => types[b] != 4 && b.GetBallType() == 4);
                    break;
                case 5:
                    Assert.Contains(before, b => b.GetBallType() == BallType.Egg || b.GetBallType() == BallType.Fire);
                    break;
                case 6:
                    // The clock stands still in the cutscene; the hat's seconds land at its end.
                    Assert.True(timeAtEnd > time, "no time added");
                    break;
                case 7:
                    Assert.True(clockFrozen, "clock never frozen");
                    Assert.True(Reg.Instance.GameClockEnabled);
                    break;
                case 8:
                    Assert.True(before.Count(b => b.GetBallType() == BallType.EggSmall) >= 2, "no balls locked in eggs");
                    break;
                case 9:
                    Assert.True(before.Count(b => b.IsLargeBall()) > large, "no ball made large");
                    break;
                case 10:
                    // Three balls of the colour the board holds most of run off without scoring.
                    Assert.True(before.Count(b => !b.gameObject.activeInHierarchy) >= 3, "no balls chased away");
                    int most = before.Where(b => types[b] < 16 && types[b] != 10).GroupBy(b => types[b]).OrderByDescending(g => g.Count()).First().Key;
                    Assert.All(before.Where(b => !b.gameObject.activeInHierarchy), b => Assert.Equal(most, types[b]));
                    Assert.Equal(score, Reg.Instance.CurrentScore);
                    break;
                case 13:
                    Assert.True(starSeen, "no star fell");
                    Assert.True(Reg.Instance.CurrentComboCounter > combo, "stars added no combo");
                    break;
            }
            Assert.False(Reg.Instance.GameCutscene);
        }
    }

    [Fact]
    public void TheButtonChargesAcrossLinesAndStaysShutUntilFull()
    {
        using (var game = new Game())
        {
            ToRound(game, 0);
            var button = Live<Button_CharacterAbility>();
            // Two lines of 300 points fill it (lowered from 50000 before the lines).
            Reg.Instance.FeverScoreActivationAmount = 600;
            // The debug shortcut is ignored in a release build.
            Reg.Instance.ForceLowAbilityScoreRequirement = true;
            game.Run("click Button_CharacterAbility.ButtonAbilityActivated");
            Assert.False(Reg.Instance.FeverModeActive);

            DrawLine(game, 0);
            Assert.Equal(0.5f, button.AbilityFillImage.fillAmount, 2);
            Assert.False(button.ButtonEnabledEffectTransform.gameObject.activeSelf);
            game.Run("click Button_CharacterAbility.ButtonAbilityActivated");
            Assert.False(Reg.Instance.FeverModeActive);

            DrawLine(game, 0);
            Assert.True(button.ButtonEnabledEffectTransform.gameObject.activeSelf);
            game.Run("click Button_CharacterAbility.ButtonAbilityActivated");
            Assert.True(Reg.Instance.FeverModeActive);
        }
    }

    [Theory]
    [InlineData(2)]
    [InlineData(5)]
    public void CupcakeAndChickenCatsEndTheirAbilityWhenNoBallCanBeConverted(int ballTypeId)
    {
        using (var game = new Game(debug: true))
        {
            ToRound(game, ballTypeId);
            // Stands for a board whose balls are all still in the spawn area.
            foreach (GameBall ball in Balls()) ball.SetHasLeftSpawnArea(false);
            Reg.Instance.ForceLowAbilityScoreRequirement = true;
            game.Run("click Button_CharacterAbility.ButtonAbilityActivated", "wait 4");
            Assert.False(Reg.Instance.FeverModeActive);
            Assert.False(Reg.Instance.GameCutscene);
        }
    }

    [Theory]
    [InlineData(9, 4)]
    [InlineData(10, 7)]
    [InlineData(19, 7)]
    [InlineData(20, 10)]
    public void TheAbilityTierFollowsTheCharactersLevel(int level, int comboAdded)
    {
        // Scrappy Cat adds 4, 7 or 10 to the combo at tiers 1, 2 and 3. The button is opened with
        // the debug flag in a debug build, which skips charging it.
        using (var game = new Game(debug: true))
        {
            ToRound(game, 3, level);
            Reg.Instance.ForceLowAbilityScoreRequirement = true;
            game.Run("click Button_CharacterAbility.ButtonAbilityActivated", "wait 2");
            Assert.False(Reg.Instance.FeverModeActive);
            Assert.Equal(comboAdded, Reg.Instance.CurrentComboCounter);
        }
    }
}
