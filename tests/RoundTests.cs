// The round's start, finger lines, bombs, combo, clock, overtime and the bump
// button; then the rules they rest on: line colours, bomb chains, combo and overtime ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test makes its own Game with a set seed and drives it by text commands ("wait", "click",
/// "down x y", "move x y", "up"). It reads scene loads from game.Text and played sounds from
/// game.Lines, which keeps every line since the game started.
/// </summary>
public class RoundTests
{
    /// <summary>From the start through the menu and the map into a normal round (its scene just loaded).</summary>
    static void EnterRound(Game game)
    {
        // The save flag is changed only after these first seconds, once the game is past its
        // start.
        game.Run("wait 4");
        // Stands for a finished tutorial.
        Reg.Instance.Tutorial_Enabled = false;
        // The flag is written out before the menu button is pressed.
        Reg.Instance.Save();
        game.Run("click MainMenuManager.ButtonLoadGameScene", "wait 2", "click CharacterMapManager.ButtonLoadGameScene");
        // Polls for at most 50 steps of 0.1 s (5 s). If the scene never loads, the loop just ends
        // and the test's later asserts fail.
        for (int i = 0; i < 50 && !game.Text.Contains("scene GameScene"); i++) game.Run("wait 0.1");
    }

    /// <summary>The playable balls on the board.</summary>
    static List<GameBall> Balls()
    {
        // Order follows FindGameObjectsWithTag, and balls whose IsInteractable is false are left
        // out.
        return GameObject.FindGameObjectsWithTag("GameBall").Select(o => o.GetComponent<GameBall>()).Where(b => b.IsInteractable()).ToList();
    }

    /// <summary>A point where the finger picks this ball (the first made of the balls under it), if any.</summary>
    static Vector2? PointOn(GameBall b)
    {
        // Tries the centre, then four points 0.2 out along the axes, then four diagonals at 0.14
        // per axis (about 0.2 out as well).
        foreach (var off in new[] { Vector2.zero, new Vector2(0.2f, 0), new Vector2(-0.2f, 0), new Vector2(0, 0.2f), new Vector2(0, -0.2f),
            new Vector2(0.14f, 0.14f), new Vector2(-0.14f, 0.14f), new Vector2(0.14f, -0.14f), new Vector2(-0.14f, -0.14f) })
        {
            // Offsets scale with localScale.x, so a large ball is sampled farther from its centre.
            Vector2 p = (Vector2)b.transform.position + off * b.transform.localScale.x;
            // A zero direction asks for the colliders under the point. The helper's pick must be
            // this ball, not a neighbour overlapping that spot.
            if (UnityHelper.FindEntityRayCastNonAlloc(p, Vector2.zero, 100, "Default", "GameBall") == b.gameObject) return p;
        }
        return null;
    }

    /// <summary>Whether no other ball lies between the two, so the line tracker links them.</summary>
    static bool Links(GameBall from, GameBall to)
    {
        // The ray starts at from's centre, so from's own collider contains the origin and is hit
        // at distance 0.
        Vector2 a = from.transform.position, d = (Vector2)to.transform.position - a;
        var hits = new RaycastHit2D[100];
        // Mask 1 keeps only layer 0. The ray stops at to's centre, so to is reached on its near
        // edge; for centres 1 apart and a 0.15 radius that is at distance 0.85.
        int n = Physics2D.RaycastNonAlloc(a, d, hits, d.magnitude, 1);
        // A default hit has a null collider, so when nothing but from is hit the result is false.
        var first = hits.Take(n).FirstOrDefault(h => h.collider.gameObject != from.gameObject);
        // Any other ball reached before to, including one overlapping from's centre at distance 0,
        // makes this false.
        return first.collider != null && first.collider.gameObject == to.gameObject;
    }

    /// <summary>A line of that many balls the finger can draw: a first ball, then each next one it links.</summary>
    static List<GameBall> FindLine(int length, Func<GameBall, bool> first, Func<List<GameBall>, GameBall, bool> next)
    {
        // Start balls are tried in Balls() order, and the first complete line wins; null means
        // none exists.
        var balls = Balls();
        foreach (var b in balls.Where(first))
        {
            if (PointOn(b) == null) continue;
            // Depth-first search from this start. A dead end returns null and the next start is
            // tried.
            var found = Extend(new List<GameBall> { b }, length, balls, next);
            if (found != null) return found;
        }
        return null;
    }

    static List<GameBall> Extend(List<GameBall> line, int length, List<GameBall> balls, Func<List<GameBall>, GameBall, bool> next)
    {
        // A line of the wanted length is done; a length of 1 returns the start ball alone.
        if (line.Count == length) return line;
        foreach (var b in balls)
        {
            // A candidate must be new to the line and pass next, which sees the line so far. It
            // must also be pickable and linked straight from the last ball.
            if (line.Contains(b) || !next(line, b) || PointOn(b) == null || !Links(line.Last(), b)) continue;
            // Builds a new list rather than adding to line, so a failed branch leaves the caller's
            // line unchanged.
            var found = Extend(line.Concat(new[] { b }).ToList(), length, balls, next);
            if (found != null) return found;
        }
        return null;
    }

    static string At(Vector2 p)
    {
        // Round-trip format with the invariant culture. The command then parses back to exactly
        // the float that was measured, with a '.' decimal point; 0.1f gives "0.1".
        return p.x.ToString("R", CultureInfo.InvariantCulture) + " " + p.y.ToString("R", CultureInfo.InvariantCulture);
    }

    /// <summary>Finger down on the first ball, over each next one, and (with release) up.</summary>
    static void Drag(Game game, IList<GameBall> line, bool release = true)
    {
        // Value throws if the ball can no longer be picked; lines from FindLine were pickable when
        // found.
        game.Run("down " + At(PointOn(line[0]).Value));
        // One move per later ball, straight to a point on it, with no points in between.
        foreach (var b in line.Skip(1)) game.Run("move " + At(PointOn(b).Value));
        if (release) game.Run("up");
    }

    /// <summary>The bomb's aiming overlay on screen.</summary>
    static GameObject Overlay()
    {
        // Single throws unless exactly one active object carries a BombAimingOverlay.
        return EngineHost.SceneObjects.Single(o => o.activeInHierarchy && o.GetComponent<BombAimingOverlay>() != null);
    }

    /// <summary>A line of one colour.</summary>
    static List<GameBall> LineOf(int length)
    {
        // The first ball may be any ball, and each next one must match its type. The result is
        // null if no such line can be drawn, and Drag then throws.
        return FindLine(length, b => true, (l, b) => b.GetBallType() == l[0].GetBallType());
    }

    /// <summary>Runs frames until the condition holds (or the seconds run out).</summary>
    static void WaitFor(Game game, Func<bool> condition, float seconds)
    {
        // At most seconds × 60 frames of 0.0167 s each; 10 s gives up to 600 frames. The condition
        // is checked before each frame, so none run if it already holds, and running out of time
        // does not fail by itself.
        for (int i = 0; i < seconds * 60 && !condition(); i++) game.Run("wait 0.0167");
    }

    /// <summary>Places balls of these types (-1 magic) in a row under the board, inside the spawner's area.</summary>
    static List<GameBall> PlaceRow(Game game, float y, params int[] types)
    {
        var row = new List<GameBall>();
        for (int i = 0; i < types.Length; i++)
        {
            // Balls sit 0.8 apart from x = -1.2; four types give x = -1.2, -0.4, 0.4 and 1.2.
            var position = new Vector2(-1.2f + 0.8f * i, y);
            if (types[i] < 0)
            {
                GameManager.Instance.CreateMagicBall(position);
                // The magic ball is found again by its type 16 at exactly this position. Single
                // throws if none or two are there.
                row.Add(GameObject.FindGameObjectsWithTag("GameBall").Select(o => o.GetComponent<GameBall>()).Single(b => b.GetBallType() == 16 && (Vector2)b.transform.position == position));
            }
            else
            {
                // A plain ball is activated here before use; the magic path has no such step.
                GameObject ball = GameManager.Instance.CreateGameBallObject(position, types[i], types[i]);
                ball.SetActive(true);
                row.Add(ball.GetComponent<GameBall>());
            }
        }
        // A tenth of a second of frames runs before the row is returned.
        game.Run("wait 0.1");
        return row;
    }

    [Fact]
    public void RoundStartsWithTheCharactersValuesTimeBonusCountdownAndWaves()
    {
        using (var game = new Game(seed: 1))
        {
            game.Run("wait 4");
            // A time-bonus character unlocked at level 10 and chosen (stands for earlier rounds).
            Model_Character magic = DatabaseManager.Instance.GetAllCharacters().First(c => c.LevelBonusType == 1);
            Reg.Instance.UnlockCharacter(new Reg.CharacterProgress { CharacterGUID = magic.CharacterSaveFileKey, ExperienceGained = 6600, UnlockOrder = 1 });
            Reg.Instance.CurrentCharacterID = magic.CharacterSaveFileKey;
            EnterRound(game);

            Reg reg = Reg.Instance;
            // One array comparison, so a failure shows all five values at once.
            Assert.Equal(new[] { 46, 7, 7, 30, 50000 }, new[] { reg.MinNumberOfBallsOnScreen, reg.NumberOfBallsToCreateMagic,
                reg.NumberOfBallsToCreateLarge, reg.ChanceOfGeneratingLargeBall, reg.FeverScoreActivationAmount });
            Assert.True(reg.BallBombsEnabled && reg.BallMagicEnabled && reg.LevelIntroEnabled && reg.CharacterLevelAbilitiesEnabled);
            Assert.Equal(60f, reg.CurrentTime);
            Assert.Equal(magic.CharacterSaveFileKey, reg.CurrentCharacter.CharacterSaveFileKey);
            Assert.Equal(magic.BallTypeID, reg.UniqueBallTypesInLevel[0]);
            // The chosen character's own ball type leads the five distinct types of the round.
            Assert.Equal(5, reg.UniqueBallTypesInLevel.Distinct().Count());
            Assert.IsType(magic.AbilityType, reg.CurrentCharacterAbility);
            // _currentLevel is private, so it is read by reflection. With 6600 experience the
            // expected tier is 2.
            var tier = typeof(BaseAbilityScript).GetField("_currentLevel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal(2, tier.GetValue(reg.CurrentCharacterAbility));
            var pools = EngineHost.SceneObjects.Where(o => o.transform.parent == GameObject.Find("ObjectPools").transform).ToList();
            // One pool object per Constants.Pooling name plus "s", in the enum's order.
            Assert.Equal(Enum.GetNames(typeof(Constants.Pooling)).Select(n => n + "s"), pools.Select(o => o.name));
            // The first pool must hold 80 children.
            Assert.Equal(80, EngineHost.SceneObjects.Count(o => o.transform.parent == pools[0].transform));

            var ui = InterfaceManager.Instance;
            // The waits below add up: 0.3, 2.7, 3.6, 3.9 and 6.9 s after the scene loaded.
            game.Run("wait 0.3");
            Assert.True(ui.LevelAbilityBonusText.gameObject.activeInHierarchy);
            Assert.Equal("+5 EXTRA SECONDS", ui.LevelAbilityBonusText.text);
            Assert.True(reg.GameCutscene);
            game.Run("wait 2.4");
            // 60 + 5 = 65 once the bonus seconds are added, while the round is still not running.
            Assert.Equal(65f, reg.CurrentTime);
            Assert.True(ui.IntroReadyGo_ReadyText.gameObject.activeInHierarchy);
            Assert.False(reg.GameRunning);
            Assert.Equal(0, reg.NumberOfBalls);
            game.Run("wait 0.9");
            Assert.True(reg.GameRunning);
            Assert.True(ui.IntroReadyGo_GoText.gameObject.activeInHierarchy);
            // Six balls arrive with "Go"; the rest follow over the next seconds.
            Assert.Equal(6, reg.NumberOfBalls);
            game.Run("wait 0.3");
            Assert.InRange(reg.NumberOfBalls, 12, 40);
            game.Run("wait 3");
            Assert.False(reg.GameCutscene);
            // Filled to exactly MinNumberOfBallsOnScreen (46, asserted above), and all 46 are
            // interactable.
            Assert.Equal(46, reg.NumberOfBalls);
            Assert.Equal(46, Balls().Count);
        }
    }

    [Fact]
    public void LineOfThreeClearsBallByBallAndScoresAShorterLineOnlyResets()
    {
        using (var game = new Game(seed: 1))
        {
            EnterRound(game);
            game.Run("wait 4");
            // Two balls make a line while held, but fewer than three only reset on release.
            var pair = LineOf(2);
            Drag(game, pair, release: false);
            Assert.Equal(pair, Reg.Instance.CurrentBallsInLine);
            // Released: the line is emptied, and both balls stay on the board and interactable.
            game.Run("up");
            Assert.Empty(Reg.Instance.CurrentBallsInLine);
            Assert.All(pair, b => Assert.True(b.gameObject.activeSelf && b.IsInteractable()));
            // Each ball shows the sprite named after its type again, for type 3 "BallTilemap_3".
            Assert.All(pair, b => Assert.Equal("BallTilemap_" + b.GetBallType(), b.BallSpriteRenderer.sprite.name));
            game.Run("wait 1");
            Assert.Equal(0, Reg.Instance.CurrentScore);

            // A fresh search, since the board has not changed.
            var line = LineOf(3);
            Drag(game, line, release: false);
            Assert.Equal(line, Reg.Instance.CurrentBallsInLine);
            game.Run("up", "wait 0.2");
            // Balls leave one by one. At 0.2 s after release only the first is gone, and at 0.35 s
            // the second.
            Assert.Equal(new[] { false, true, true }, line.Select(b => b.gameObject.activeSelf));
            game.Run("wait 0.15");
            Assert.Equal(new[] { false, false, true }, line.Select(b => b.gameObject.activeSelf));
            game.Run("wait 0.3");
            // 3 balls × 100 = 300, shown as the score text.
            Assert.Equal(300, Reg.Instance.CurrentScore);
            Assert.Equal("300", InterfaceManager.Instance.CurrentScoreText.text);
            // Counting over all lines since start shows that the reset pair played no destroy
            // sound.
            Assert.Equal(3, game.Lines.Count(l => l == "sound ball_destroyed"));
            game.Run("wait 1");
            // The board is back to 46 a second later.
            Assert.Equal(46, Reg.Instance.NumberOfBalls);
        }
    }

    [Fact]
    public void BombTappedAimedAndReleasedBlowsUpTheBallsInReach()
    {
        using (var game = new Game(seed: 3))
        {
            EnterRound(game);
            game.Run("wait 4");
            // The seed gives exactly one bomb (type 17); Single throws otherwise.
            GameBall bomb = Balls().Single(b => b.GetBallType() == 17);
            Vector2 aim = (Vector2)bomb.transform.position + new Vector2(-1, 0);
            // The blast (radius 1) reaches every ball whose collider (radius 0.15) it touches.
            var inReach = Balls().Where(b => b != bomb && Vector2.Distance(b.transform.position, aim) <= 1.15f).ToList();
            var outside = Balls().Where(b => b != bomb && !inReach.Contains(b)).ToList();
            // Pressing on a bomb starts aiming, not a line.
            game.Run("down " + At(PointOn(bomb).Value));
            Assert.Empty(Reg.Instance.CurrentBallsInLine);
            game.Run("move " + At(aim));
            // The overlay follows the finger to within 0.01 while the aim is in reach.
            Assert.InRange(Vector2.Distance(aim, Overlay().transform.position), 0, 0.01f);
            game.Run("up");
            // On release the bomb and every ball in reach are gone in the same step.
            Assert.False(bomb.gameObject.activeSelf);
            Assert.All(inReach, b => Assert.False(b.gameObject.activeSelf));
            Assert.All(outside, b => Assert.True(b.gameObject.activeSelf));
            // For 5 balls in reach: 46 - 1 - 5 = 40.
            Assert.Equal(46 - 1 - inReach.Count, Reg.Instance.NumberOfBalls);
            game.Run("wait 0.05");
            // The bomb counts as one of the scored balls: 5 in reach give (1 + 5) × 100 = 600.
            Assert.Equal((1 + inReach.Count) * 100, Reg.Instance.CurrentScore);
        }
    }

    [Fact]
    public void ComboStartsGrowsCountsDownWarnsAndEndsInTheResultPanel()
    {
        using (var game = new Game(seed: 5))
        {
            EnterRound(game);
            game.Run("wait 4");
            var ui = InterfaceManager.Instance;
            // Released at once, since release defaults to true.
            Drag(game, LineOf(3));
            game.Run("wait 0.1");
            Assert.Equal(1, Reg.Instance.CurrentComboCounter);
            Assert.True(ui.CurrentComboPanel.gameObject.activeInHierarchy);
            Assert.Equal("x1", ui.CurrentComboNumberText.text);
            game.Run("wait 1");
            Drag(game, LineOf(3));
            game.Run("wait 0.1");
            Assert.Equal("x2", ui.CurrentComboNumberText.text);
            // The second line's 300 is doubled by the x2 combo, so the score is 300 + 600.
            Assert.Equal(300 + 600, Reg.Instance.CurrentScore);
            game.Run("wait 1");
            // 1.1 s after the second line the timer reads between 2.7 and 3.1.
            Assert.InRange(Reg.Instance.CurrentComboTimer, 2.7f, 3.1f);
            Assert.False(ui.ComboEndWarningPanel.gameObject.activeInHierarchy);
            // The warning shows by 3.1 s after the second line, while the combo still stands at 2.
            game.Run("wait 2");
            Assert.True(ui.ComboEndWarningPanel.gameObject.activeInHierarchy);
            Assert.Equal(2, Reg.Instance.CurrentComboCounter);
            // By 4.3 s the combo is over; its panel hides and the result panel shows the final x2.
            game.Run("wait 1.2");
            Assert.Equal(0, Reg.Instance.CurrentComboCounter);
            Assert.False(ui.CurrentComboPanel.gameObject.activeInHierarchy);
            Assert.True(ui.ComboResultPanel.gameObject.activeInHierarchy);
            // The result panel itself goes away within the next 2.5 s.
            Assert.Equal("x2", ui.ComboResultTextValue.text);
            game.Run("wait 2.5");
            Assert.False(ui.ComboResultPanel.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void ClockTicksEverySecondWarnsAtFiveAndEndsTheRoundWhenNoComboRuns()
    {
        using (var game = new Game(seed: 1))
        {
            EnterRound(game);
            var ui = InterfaceManager.Instance;
            // The clock moves in whole seconds, so its first drop lands exactly on 59.
            WaitFor(game, () => Reg.Instance.CurrentTime < 60, 10);
            Assert.Equal(59f, Reg.Instance.CurrentTime);
            Assert.Equal("59", ui.CurrentTimeText.text);
            // Ticks are one second apart: still 59 after 0.9 s, 58 after 1 s.
            game.Run("wait 0.9");
            Assert.Equal(59f, Reg.Instance.CurrentTime);
            game.Run("wait 0.1");
            Assert.Equal(58f, Reg.Instance.CurrentTime);
            // The warning bars are still off at 6, and on with the sound once the clock shows 5.
            WaitFor(game, () => Reg.Instance.CurrentTime <= 6, 60);
            game.Run("wait 0.5");
            Assert.False(ui.TimeRunningOutWarningBars.gameObject.activeInHierarchy);
            game.Run("wait 1");
            Assert.Equal(5f, Reg.Instance.CurrentTime);
            Assert.True(ui.TimeRunningOutWarningBars.gameObject.activeInHierarchy);
            Assert.Contains("sound ui_timeRunningOut", game.Lines);
            // At 0 with no combo running the round simply stops, with no overtime.
            WaitFor(game, () => Reg.Instance.CurrentTime <= 0, 6);
            Assert.False(Reg.Instance.GameRunning);
            Assert.False(Reg.Instance.GameInOvertime);
            game.Run("wait 0.5");
            Assert.True(ui.GameOverPanel.gameObject.activeInHierarchy);
            Assert.False(ui.TimeRunningOutWarningBars.gameObject.activeInHierarchy);
            Assert.Equal("0", ui.CurrentTimeText.text);
        }
    }

    [Fact]
    public void OvertimeGivesThirtySecondsAndEndsWhenTheComboEnds()
    {
        using (var game = new Game(seed: 5))
        {
            EnterRound(game);
            var ui = InterfaceManager.Instance;
            // A line of three at two seconds left starts a combo that is still running when the
            // clock hits 0.
            WaitFor(game, () => Reg.Instance.CurrentTime <= 2, 70);
            Drag(game, LineOf(3));
            // Overtime starts by the time the clock runs out, with a fresh 30 s.
            WaitFor(game, () => Reg.Instance.GameInOvertime, 3);
            game.Run("wait 0.1");
            Assert.True(Reg.Instance.GameInOvertime);
            Assert.True(Reg.Instance.GameRunning);
            Assert.Equal(30f, Reg.Instance.CurrentTime);
            Assert.Equal("30", ui.CurrentTimeText.text);
            Assert.True(ui.OvertimeTitleText.gameObject.activeInHierarchy);
            Assert.Contains("sound ui_ovetime_started", game.Lines);
            game.Run("wait 4");
            Assert.False(Reg.Instance.GameCutscene);
            // Four seconds later the clock has lost only one or two seconds, and the combo is
            // still 1.
            Assert.InRange(Reg.Instance.CurrentTime, 28, 29);
            Assert.True(Reg.Instance.GameRunning);
            Assert.Equal(1, Reg.Instance.CurrentComboCounter);
            // Within three more seconds the combo ends, and the round stops with it.
            game.Run("wait 3");
            Assert.Equal(0, Reg.Instance.CurrentComboCounter);
            Assert.False(Reg.Instance.GameRunning);
            game.Run("wait 3");
            Assert.True(ui.GameOverPanel.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void BumpPushesTheBallsBelowTheSpawnerThenCoolsDownForTwoSeconds()
    {
        using (var game = new Game(seed: 1))
        {
            EnterRound(game);
            game.Run("wait 4");
            // Nothing falls in the stand-in, so one ball is placed below the spawner as if it had dropped.
            var balls = Balls();
            // High is the last ball above y = 0.6; Last throws if there is none.
            GameBall low = balls[0], high = balls.Last(b => b.transform.position.y > 0.6f);
            // Moved to y = -1.5, well below high.
            low.transform.position = new Vector3(0, -1.5f, 0);
            Rigidbody2D lowBody = low.GetComponent<Rigidbody2D>();
            // The bump gives only the low ball a velocity.
            game.Run("click Button_ContainerBump.ButtonBumpContainer");
            Vector2 pushed = lowBody.velocity;
            Assert.NotEqual(Vector2.zero, pushed);
            Assert.Equal(Vector2.zero, high.GetComponent<Rigidbody2D>().velocity);
            // At 1.5 s the button does nothing, so the velocity stays as it was.
            game.Run("wait 1.5", "click Button_ContainerBump.ButtonBumpContainer");
            Assert.Equal(pushed, lowBody.velocity);
            // At 2 s the button works again and pushes the same ball once more.
            game.Run("wait 0.5", "click Button_ContainerBump.ButtonBumpContainer");
            Assert.NotEqual(pushed, lowBody.velocity);
        }
    }

    [Fact]
    public void LineRulesStepBackLongLineMagicSecondsAndLargeBalls()
    {
        using (var game = new Game(debug: true, seed: 10))
        {
            game.Run("wait 4");
            // Debug flags: balls of one type (room for long lines) and a high large-ball rate.
            Reg.Instance.ForceOneBallType = true;
            Reg.Instance.ForceHighLargeBallRate = true;
            EnterRound(game);
            game.Run("wait 4");
            Reg reg = Reg.Instance;

            // Stepping back onto the line cuts it there; two balls then only reset.
            var three = LineOf(3);
            // Held on all three before stepping back.
            Drag(game, three, release: false);
            game.Run("move " + At(PointOn(three[1]).Value));
            Assert.Equal(three.Take(2), reg.CurrentBallsInLine);
            // The cut ball is no longer in the line and shows the plain sprite of type 0, the only
            // type the flag leaves.
            Assert.Equal("BallTilemap_0", three[2].BallSpriteRenderer.sprite.name);
            game.Run("up", "wait 1");
            Assert.Equal(0, reg.CurrentScore);

            // Seven balls make a magic ball where the line ended, once they are gone.
            var seven = LineOf(7);
            Vector3 end = seven.Last().transform.position;
            Drag(game, seven);
            game.Run("wait 0.3");
            // 0.3 s after release no magic ball is there yet; by 0.8 s there is exactly one.
            Assert.DoesNotContain(Balls(), b => b.GetBallType() == 16);
            game.Run("wait 0.5");
            GameBall magic = Balls().Single(b => b.GetBallType() == 16);
            // It takes the exact position of the line's last ball, read before the drag.
            Assert.Equal(end, magic.transform.position);
            // 7 × 100 = 700.
            Assert.Equal(700, reg.CurrentScore);
            game.Run("wait 5");

            // A magic ball in a line adds seconds: coloured balls x magic balls.
            Drag(game, FindLine(3, b => b == magic, (l, b) => b.GetBallType() == 0 && !b.IsLargeBall()), release: false);
            float time = reg.CurrentTime;
            game.Run("up");
            // 2 coloured balls × 1 magic ball = 2 seconds, added at release.
            Assert.Equal(time + 2, reg.CurrentTime);
            game.Run("wait 0.1");
            Assert.True(InterfaceManager.Instance.ExtraTimeBonusAlert.gameObject.activeInHierarchy);
            Assert.Equal("+2", InterfaceManager.Instance.ExtraTimeBonusAlert.text);
            game.Run("wait 5");
            // 700 + 300 = 1000: each line here scores 100 a ball with no combo multiplier.
            Assert.Equal(1000, reg.CurrentScore);

            // A large ball counts four, so it and one more ball make a line of five.
            var withLarge = FindLine(2, b => b.IsLargeBall(), (l, b) => b.GetBallType() == 0);
            Drag(game, withLarge, release: false);
            // The tracker's count text shows 4 + 1 = 5 while the line is held.
            Assert.Equal("5", GameManager.Instance.BallLineTracker.BallCountTextMesh.text);
            game.Run("up", "wait 1");
            // Counted as five balls, 500 is added: 1000 + 500 = 1500.
            Assert.Equal(1500, reg.CurrentScore);
            // Back in the pool it is a plain ball again, so its next use counts one.
            Assert.False(withLarge[0].IsLargeBall());
        }
    }

    [Fact]
    public void LineColourRulesMagicJoinsAnyStartsUncolouredAndABombLineTakesNoMore()
    {
        using (var game = new Game(seed: 1))
        {
            EnterRound(game);
            game.Run("wait 4");
            int a = Reg.Instance.UniqueBallTypesInLevel[0], b = Reg.Instance.UniqueBallTypesInLevel[1];
            // Rows of placed balls (magic balls come from long lines, bombs at random).
            var joins = PlaceRow(game, -0.4f, a, -1, a, b);
            // Rows are 0.8 apart, so neighbours in a row are linked with no ball between them.
            var takesNext = PlaceRow(game, -1.2f, -1, b, a);
            // The lowest row, at y = -2.
            var bombLine = PlaceRow(game, -2f, -1, 17, a);

            Drag(game, joins, release: false);
            // Magic joins a line of a, which keeps colour a, so b is refused: only the first three
            // are taken.
            Assert.Equal(joins.Take(3), Reg.Instance.CurrentBallsInLine);
            game.Run("up", "wait 1");
            // Three balls × 100 = 300.
            Assert.Equal(300, Reg.Instance.CurrentScore);

            Drag(game, takesNext, release: false);
            // A line started on magic takes b's colour, so the a after it is refused.
            Assert.Equal(takesNext.Take(2), Reg.Instance.CurrentBallsInLine);
            game.Run("up");

            Drag(game, bombLine, release: false);
            // The bomb joins the magic-started line, and the a after it is refused.
            Assert.Equal(bombLine.Take(2), Reg.Instance.CurrentBallsInLine);
            game.Run("up", "wait 1");
            // Released like any short line: it only resets.
            Assert.Empty(Reg.Instance.CurrentBallsInLine);
            // Still 300: the short lines scored nothing.
            Assert.Equal(300, Reg.Instance.CurrentScore);
        }
    }

    [Fact]
    public void LineStartedOnMagicAfterABombTapStillTakesTheNextColour()
    {
        using (var game = new Game(seed: 1))
        {
            EnterRound(game);
            game.Run("wait 4");
            int b = Reg.Instance.UniqueBallTypesInLevel[1];
            // The bomb sits 1.8 below the row. The aim 0.5 below the bomb is 2.3 from the row,
            // beyond the 1.15 reach.
            var bomb = PlaceRow(game, -2.2f, 17);
            var line = PlaceRow(game, -0.4f, -1, b, b);
            // The bomb's line colour must not outlive its tap (fails until BallLineTracker resets it).
            game.Run("down " + At(PointOn(bomb[0]).Value), "move 0 -2.7", "up", "wait 1");
            // All three must be taken: the magic start, then both balls of type b.
            Drag(game, line, release: false);
            Assert.Equal(line, Reg.Instance.CurrentBallsInLine);
        }
    }

    [Fact]
    public void BombAimClampsToItsReachAndABombInReachExplodesLaterWithItsOwnCount()
    {
        using (var game = new Game(seed: 6))
        {
            EnterRound(game);
            game.Run("wait 4");
            // Pickable bombs sort first, because false orders before true.
            var bombs = Balls().Where(b => b.GetBallType() == 17).OrderBy(b => PointOn(b) == null).ToList();
            GameBall first = bombs[0], second = bombs[1];
            Vector2 from = first.transform.position;
            Vector2 toward = ((Vector2)second.transform.position - from).normalized;
            // The aim is 1.5 from the first bomb toward the second.
            Vector2 aim = from + toward * 1.5f;
            var inFirst = Balls().Where(b => b.GetBallType() != 17 && Vector2.Distance(b.transform.position, aim) <= 1.15f).ToList();
            var inSecond = Balls().Where(b => b.GetBallType() != 17 && !inFirst.Contains(b)
                && Vector2.Distance(b.transform.position, second.transform.position) <= 1.15f).ToList();
            // The seed must put the second bomb within the blast's reach of that aim.
            Assert.InRange(Vector2.Distance(aim, second.transform.position), 0, 1.15f);

            // The finger goes 3 units out, but the overlay stops at 1.5.
            game.Run("down " + At(PointOn(first).Value), "move " + At(from + toward * 3));
            Assert.InRange(Vector2.Distance(aim, Overlay().transform.position), 0, 0.01f);
            game.Run("up");
            // Only the first blast sounds at release, and the second bomb waits.
            Assert.Single(game.Lines, "sound ball_explode_bomb");
            Assert.True(second.gameObject.activeSelf);
            Assert.All(inSecond, b => Assert.True(b.gameObject.activeSelf));
            game.Run("wait 0.15");
            // The second bomb goes off by 0.15 s.
            Assert.Equal(2, game.Lines.Count(l => l == "sound ball_explode_bomb"));
            game.Run("wait 0.2");
            // Each bomb scores its own count; the second one's comes on the combo it grew.
            Assert.Equal((1 + inFirst.Count) * 100 + (1 + inSecond.Count) * 200, Reg.Instance.CurrentScore);

            // Three bombs in reach of each other: the third, set off by the first, is not set off
            // again by the second.
            var three = PlaceRow(game, -2.2f, 17, 17, 17);
            // Sounds counted so far, so only new blasts are measured.
            int blasts = game.Lines.Count(l => l == "sound ball_explode_bomb");
            // Bombs 0.8 apart: the aim at the middle bomb's centre reaches all three.
            game.Run("down " + At(PointOn(three[0]).Value), "move " + At(three[1].transform.position), "up", "wait 1");
            // Three more blasts, one for each bomb.
            Assert.Equal(blasts + 3, game.Lines.Count(l => l == "sound ball_explode_bomb"));
        }
    }

    [Fact]
    public void OvertimeWaitsForTheLiftedFingerAndEndsWhenItsClockRunsOut()
    {
        using (var game = new Game(seed: 5))
        {
            EnterRound(game);
            var ui = InterfaceManager.Instance;
            WaitFor(game, () => Reg.Instance.CurrentTime <= 2, 70);
            Drag(game, LineOf(3));
            // A finger held at (2.8, -3) after the line.
            game.Run("down 2.8 -3");
            WaitFor(game, () => Reg.Instance.GameInOvertime, 3);
            game.Run("wait 0.5");
            Assert.False(ui.OvertimeTitleText.gameObject.activeInHierarchy);
            // While the finger is down, overtime has begun but waits: no title, and the clock
            // stays at 0.
            Assert.Equal(0f, Reg.Instance.CurrentTime);
            game.Run("up", "wait 0.2");
            Assert.True(ui.OvertimeTitleText.gameObject.activeInHierarchy);
            // After the finger lifts, the title shows and the clock is set to 30.
            Assert.Equal(30f, Reg.Instance.CurrentTime);

            // The fever mode's frozen combo keeps the combo running (stands for lines made in time).
            Reg.Instance.BonusComboFrozen = true;
            // The round is still running with one second left.
            WaitFor(game, () => Reg.Instance.CurrentTime <= 1, 35);
            Assert.True(Reg.Instance.GameRunning);
            game.Run("wait 1");
            Assert.False(Reg.Instance.GameRunning);
            // It stops when the overtime clock runs out, though the combo still stands at 1.
            Assert.Equal(1, Reg.Instance.CurrentComboCounter);
            game.Run("wait 0.5");
            Assert.True(ui.GameOverPanel.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void ComboEndingUnderAHeldFingerAtTimeUpEndsTheRoundWithoutOvertime()
    {
        using (var game = new Game(seed: 5))
        {
            EnterRound(game);
            var ui = InterfaceManager.Instance;
            WaitFor(game, () => Reg.Instance.CurrentTime <= 2, 70);
            Drag(game, LineOf(3));
            // The finger stays down for 8 s, long enough for the combo to run out, since in the
            // combo test it ended by about 4.3 s.
            game.Run("down 2.8 -3", "wait 8");
            Assert.False(Reg.Instance.GameRunning);
            Assert.True(ui.GameOverPanel.gameObject.activeInHierarchy);
            // No overtime sound was played at any time.
            Assert.DoesNotContain("sound ui_ovetime_started", game.Lines);
        }
    }
}
