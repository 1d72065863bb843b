// The options in the round, the Android back key, the tutorial, small behaviours and the plug-in
// listeners; rules: tutorial steps (TryEndTutorialStep, SkipTutorialStep) and
// the confirmation window.
using System;
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class InterfaceTests
{
    /// <summary>
    /// Drags a finger through three touching balls of one colour and lets go. The balls are placed
    /// below the crowded spawn point through the game's own API (as the tutorial places its balls),
    /// so no other ball lies between them.
    /// </summary>
    static void DrawLine(Game game, int ballType)
    {
        for (int i = 0; i < 3; i++)
        {
            GameManager.Instance.CreateGameBallObject(new Vector2(-2.4f + 0.6f * i, -1.8f), ballType, ballType).SetActive(true);
            Reg.Instance.NumberOfBalls++;
        }
        game.Run("wait 0.1", "down -2.4 -1.8", "move -1.8 -1.8", "move -1.2 -1.8", "up");
    }

    static GameObject Named(string name)
    {
        return EngineHost.SceneObjects.First(o => o.name == name);
    }

    static bool Shown(string name)
    {
        return Named(name).activeInHierarchy;
    }

    [Fact]
    public void OptionsPauseTheRoundMuteAndSaveAndGuardTheResetsBehindTheConfirmationWindow()
    {
        using (var game = new Game())
        {
            game.ToRound();
            Transform rays = Named("Effect_RotatingRays").transform;
            Rigidbody2D[] bodies = GameObject.FindGameObjectsWithTag("GameBall").Take(2).Select(o => o.GetComponent<Rigidbody2D>()).ToArray();
            bodies[0].velocity = new Vector2(1, 0);
            bodies[1].velocity = new Vector2(0, 2);
            game.Run("click Panel_Options.ShowOptionsPanel");
            Assert.True(Shown("OptionsPanel"));
            Assert.False(Reg.Instance.GameRunning);
            float time = Reg.Instance.CurrentTime, angle = rays.eulerAngles.z;
            game.Run("wait 2");
            // The clock, the tweens and the balls stand still.
            Assert.Equal(time, Reg.Instance.CurrentTime);
            Assert.Equal(angle, rays.eulerAngles.z);
            Assert.All(bodies, b => Assert.Equal(Vector2.zero, b.velocity));

            game.Run("click Toggle_Sound.ToggleAudio false", "click Toggle_Music.ToggleMusic false");
            Assert.True(MasterAudio.MixerMuted);
            Assert.True(MasterAudio.PlaylistsMuted);

            game.Run("click Panel_Options.HideOptionsPanel", "wait 2");
            Assert.False(Shown("OptionsPanel"));
            Assert.True(Reg.Instance.GameRunning);
            Assert.True(Reg.Instance.CurrentTime < time);
            Assert.NotEqual(angle, rays.eulerAngles.z);
            // Each ball moves on as it did before the pause.
            Assert.Equal(new Vector2(1, 0), bodies[0].velocity);
            Assert.Equal(new Vector2(0, 2), bodies[1].velocity);

            // Back to the map, once confirmed.
            game.Run("click Panel_Options.ShowOptionsPanel", "click Panel_Options.Button_BackToMap");
            Assert.True(Shown("Panel_ConfirmationWindow"));
            game.Run("click Panel_ConfirmationWindow.OnConfirmButtonClick", "wait 1");
            Assert.EndsWith("scene CharacterMapScene", game.Lines.Last(l => l.StartsWith("scene")));

            // Turning the tutorial back on, once confirmed, restarts from the logo.
            game.Run("click CharacterMapManager.ButtonLoadGameScene", "wait 4", "click Panel_Options.ShowOptionsPanel",
                "click Panel_Options.Button_ResetTutorial");
            Assert.False(Reg.Instance.Tutorial_Enabled);
            game.Run("click Panel_ConfirmationWindow.OnConfirmButtonClick", "wait 4");
            Assert.Equal(new[] { "scene LogoScene", "scene MainMenuScene" }, game.Lines.Where(l => l.StartsWith("scene")).TakeLast(2));
            Assert.True(Reg.Instance.Tutorial_Enabled);

            // Resetting data (from the tutorial round the menu now leads to) drops an unlocked
            // character, given here through the save.
            Reg.Instance.UnlockCharacter(new Reg.CharacterProgress { CharacterGUID = new TableData_Characters().LocalData[1].CharacterSaveFileKey, UnlockOrder = 1 });
            Reg.Instance.Save();
            game.Run("click MainMenuManager.ButtonLoadGameScene", "wait 4", "click Panel_Options.ShowOptionsPanel", "click Panel_Options.Button_ResetData");
            Assert.Equal(2, Reg.Instance.CharacterProgression.Count);
            game.Run("click Panel_ConfirmationWindow.OnConfirmButtonClick", "wait 4");
            Assert.Equal("scene MainMenuScene", game.Lines.Last(l => l.StartsWith("scene")));

            // Reopened: the sound and music choices, the tutorial flag and the reset were saved.
            game.Restart();
            game.Run("wait 4");
            Assert.False(Reg.Instance.SoundEnabled);
            Assert.False(Reg.Instance.MusicEnabled);
            Assert.True(Reg.Instance.Tutorial_Enabled);
            Assert.Single(Reg.Instance.CharacterProgression);
        }
    }

    [Fact]
    public void ACancelledConfirmationDoesNotRunWhenALaterOneIsConfirmed()
    {
        using (var game = new Game())
        {
            game.ToRound();
            Reg.Instance.UnlockCharacter(new Reg.CharacterProgress { CharacterGUID = new TableData_Characters().LocalData[1].CharacterSaveFileKey, UnlockOrder = 1 });
            Reg.Instance.Save();
            // Fails until a cancelled action is dropped: Panel_Options adds each action to
            // OnConfirmClickEvent with += and cancelling never removes it.
            game.Run("click Panel_Options.ShowOptionsPanel", "click Panel_Options.Button_ResetData", "click Panel_ConfirmationWindow.OnCancelButtonClick");
            Assert.False(Shown("Panel_ConfirmationWindow"));
            game.Run("click Panel_Options.Button_BackToMap", "click Panel_ConfirmationWindow.OnConfirmButtonClick", "wait 1");
            Assert.Equal("scene CharacterMapScene", game.Lines.Last(l => l.StartsWith("scene")));
            Assert.Equal(2, Reg.Instance.CharacterProgression.Count);
        }
    }

    [Fact]
    public void TheBackKeyOpensOptionsInTheRoundAndTheExitPanelOnTheMap()
    {
        using (var game = new Game())
        {
            game.ToRound();
            game.Run("key Escape");
            Assert.True(Shown("OptionsPanel"));
            Assert.False(Reg.Instance.GameRunning);

            game.Run("click Panel_Options.Button_BackToMap", "click Panel_ConfirmationWindow.OnConfirmButtonClick", "wait 2", "key Escape");
            Assert.True(Shown("ContentPanel"));
            game.Run("click Panel_ExitGame.CancelButton");
            Assert.False(Shown("ContentPanel"));
            Assert.False(game.Host.Quit);

            game.Run("key Escape", "click Panel_ExitGame.ConfirmButton");
            Assert.Equal("quit", game.Lines.Last(l => l.Length > 0));
            Assert.True(game.Host.Quit);
        }
    }

    [Fact]
    public void TheTutorialRunsItsStepsAndSkipsInTheRoundEndsOnTheMapAndShowsTheMapPanelOnce()
    {
        using (var game = new Game())
        {
            game.Run("wait 4", "click MainMenuManager.ButtonLoadGameScene", "wait 4");
            Assert.Equal("scene GameScene", game.Lines.Last(l => l.StartsWith("scene")));
            Assert.Equal(1, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorailStepSelectedPanel"));
            Assert.False(Reg.Instance.GameRunning);

            // Step 1: the panel's button starts the action (the held-back Ready/Go plays first); a
            // line of three ends it.
            game.Run("click TutorialManager.TryStartTutorialStep", "wait 3");
            Assert.False(Shown("TutorailStepSelectedPanel"));
            Assert.True(Reg.Instance.GameRunning);
            DrawLine(game, 0);
            game.Run("wait 3");
            Assert.Equal(3, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorailStepSpecialBallsPanel"));

            // Skipping the magic ball and the bomb steps leads to the ability step.
            game.Run("click TutorialManager.SkipTutorialStep");
            Assert.Equal(5, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorailStepBombPanel"));
            Assert.False(Shown("TutorailStepSpecialBallsPanel"));
            game.Run("click TutorialManager.SkipTutorialStep");
            Assert.Equal(7, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorailStepAbilityPanel"));

            // Step 7: a line charges the ability (the step lowers its cost); the beam ends the step.
            game.Run("click TutorialManager.TryStartTutorialStep");
            DrawLine(game, 0);
            game.Run("wait 1.5", "click Button_CharacterAbility.ButtonAbilityActivated", "wait 4");
            Assert.Equal(9, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorailStepOvertime"));

            // Skipping the overtime panel goes on as its own button does.
            game.Run("click TutorialManager.SkipTutorialStep");
            Assert.Equal(11, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorailExperiencePanel"));
            Assert.False(Shown("TutorailStepOvertime"));
            game.Run("click TutorialManager.TryStartTutorialStep");
            Assert.Equal(13, Reg.Instance.TutorialStep);
            Assert.True(Shown("TutorialFinalPanel"));
            game.Run("click TutorialManager.TryStartTutorialStep", "wait 3");
            Assert.Equal("scene CharacterMapScene", game.Lines.Last(l => l.StartsWith("scene")));
            Assert.True(Shown("TutorialStepPanel"));
            Assert.False(Reg.Instance.Tutorial_Enabled);

            game.Restart();
            game.Run("wait 4", "click MainMenuManager.ButtonLoadGameScene", "wait 3");
            Assert.Equal("scene CharacterMapScene", game.Lines.Last(l => l.StartsWith("scene")));
            Assert.False(Shown("TutorialStepPanel"));
        }
    }

    [Fact]
    public void SkippingTheFirstStepStillGivesTheMagicStepItsBalls()
    {
        using (var game = new Game())
        {
            // The magic step's waves come before the round's Go.
            game.Run("wait 4", "click MainMenuManager.ButtonLoadGameScene", "wait 5", "click TutorialManager.SkipTutorialStep",
                "click TutorialManager.TryStartTutorialStep", "wait 2");
            Assert.Equal(7, GameObject.FindGameObjectsWithTag("GameBall").Length);
        }
    }

    [Fact]
    public void TutorialStepsEndOnlyFromTheirOwnActionStep()
    {
        using (var game = new Game())
        {
            game.Run("wait 4", "click MainMenuManager.ButtonLoadGameScene", "wait 4", "click TutorialManager.TryStartTutorialStep");
            // At step 1 only the end of step 1 (2) counts.
            game.Run("click TutorialManager.TryEndTutorialStep 4", "click TutorialManager.TryEndTutorialStep 8");
            Assert.Equal(1, Reg.Instance.TutorialStep);
            game.Run("click TutorialManager.TryEndTutorialStep 2");
            Assert.Equal(3, Reg.Instance.TutorialStep);
            // In the step-3 preview, the old end and the next one are both ignored.
            game.Run("click TutorialManager.TryEndTutorialStep 2", "click TutorialManager.TryEndTutorialStep 6");
            Assert.Equal(3, Reg.Instance.TutorialStep);
            game.Run("click TutorialManager.TryEndTutorialStep 4");
            Assert.Equal(5, Reg.Instance.TutorialStep);
        }
    }

    [Fact]
    public void SmallBehavioursOfTheScenesDoTheirJobs()
    {
        using (var game = new Game())
        {
            game.Run("wait 4");
            Assert.Equal("v" + Application.version, Named("CurrentVersionNumber").GetComponent<TMPro.TextMeshProUGUI>().text);

            game.ToRound();
            // Hidden at start; the FPS label only with its flag.
            Assert.False(Named("DisableOnStart").activeSelf);
            Assert.Null(GUILayout.LastLabel);
            Reg.Instance.EnableFPSDisplay = true;
            game.Run("wait 1");
            Assert.Equal("60.00 FPS", GUILayout.LastLabel);

            Material scrolled = Named("BackgroundScroller").GetComponent<SpriteRenderer>().sharedMaterial;
            Assert.True(scrolled.mainTextureOffset.x > 0 && scrolled.mainTextureOffset.y > 0);
            Transform rays = Named("Effect_RotatingRays").transform, rocking = Named("CurrentCharacterRocking").transform;
            float raysAngle = rays.eulerAngles.z, rockingAngle = rocking.eulerAngles.z;
            float raysAlpha = rays.GetComponent<SpriteRenderer>().color.a;
            game.Run("wait 0.5");
            Assert.NotEqual(raysAngle, rays.eulerAngles.z);
            // The rays fade between their two alphas.
            Assert.NotEqual(raysAlpha, rays.GetComponent<SpriteRenderer>().color.a);
            Assert.InRange(rays.GetComponent<SpriteRenderer>().color.a, 0.3f, 0.8f);
            Assert.NotEqual(rockingAngle, rocking.eulerAngles.z);
            // Hidden and shown again, the rays keep their speed: a quarter turn a second.
            rays.gameObject.SetActive(false);
            rays.gameObject.SetActive(true);
            raysAngle = rays.eulerAngles.z;
            game.Run("wait 0.5");
            Assert.Equal(45f, (rays.eulerAngles.z - raysAngle + 360) % 360, 1);

            // The title's outline and its own underlay material, the shared one left alone.
            var title = Named("GameTitleText").GetComponent<TMPro.TextMeshProUGUI>();
            var settings = title.GetComponent<TextMeshProSharedMaterialSettings>();
            Assert.Equal(0.2f, title.outlineWidth);
            Assert.True(title.fontMaterial.IsKeywordEnabled("UNDERLAY_ON"));
            Assert.NotSame(settings.FontMaterial, title.fontMaterial);
            Assert.False(settings.FontMaterial.IsKeywordEnabled("UNDERLAY_ON"));

            // A line's short effects (points background, ball bursts) switch themselves off.
            Func<GameObject, bool> shortEffect = o => o.activeInHierarchy
                && (o.GetComponent<DisableAfterTime>() != null || o.GetComponent<DisableParticleOnComplete>() != null);
            DrawLine(game, Reg.Instance.CurrentCharacter.BallTypeID);
            game.Run("wait 0.5");
            Assert.Contains(EngineHost.SceneObjects, o => shortEffect(o) && o.GetComponent<DisableAfterTime>() != null);
            Assert.Contains(EngineHost.SceneObjects, o => shortEffect(o) && o.GetComponent<DisableParticleOnComplete>() != null);
            game.Run("wait 3");
            Assert.DoesNotContain(EngineHost.SceneObjects, o => shortEffect(o));

            // The experience panel (shown here as the round's end would) closes by its button.
            InterfaceManager.Instance.CharacterExperiencePanel.gameObject.SetActive(true);
            game.Run("click Button_ClosePanel.OnClickDisablePanel");
            Assert.False(InterfaceManager.Instance.CharacterExperiencePanel.gameObject.activeSelf);
        }
    }

    [Fact]
    public void PlugInListenersPassOnWhatThePlugInsSend()
    {
        using (var game = new Game())
        {
            game.Run("wait 4");
            // The plug-ins call these by message on objects of a running game.
            var share = new GameObject("AN_PlusShareListener").AddComponent<AN_PlusShareListener>();
            AN_PlusShareResult shared = null;
            // A result before any callback is attached goes nowhere, without error.
            SendMessage(share, "OnPlusShareCallback", "false");
            share.AttachBuilderCallback(r => shared = r);
            SendMessage(share, "OnPlusShareCallback", "true");
            Assert.True(shared.IsSucceeded);

            var popup = new GameObject("AndroidPopup").AddComponent<BaseAndroidPopup>();
            AndroidDialogResult? result = null;
            popup.ActionComplete += r => result = r;
            SendMessage(popup, "onDismissed", "");
            game.Run("wait 0.1");
            Assert.Equal(AndroidDialogResult.CLOSED, result);
            Assert.DoesNotContain(EngineHost.SceneObjects, o => o.name == "AndroidPopup");
        }
    }

    static void SendMessage(MonoBehaviour target, string method, string argument)
    {
        EngineHost.Call(() => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Invoke(target, new object[] { argument }));
    }
}
