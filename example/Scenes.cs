// The start program's scenes: the game's four scenes, built in code as the engine would load them
// from its scene files, with only the objects the scripts look up or whose fields they use, and
// the inspector values the code needs.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    /// <summary>
    /// The layer of the trigger areas: the line tracker's casts on the Default layer skip them.
    /// </summary>
    public const int IgnoreRaycast = 2;

    /// <summary>
    /// Only maps each of the four scene names to the method that builds that scene's objects in
    /// code; nothing is built here.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("LogoScene", LogoScene);
        EngineHost.RegisterScene("MainMenuScene", MainMenuScene);
        EngineHost.RegisterScene("GameScene", GameScene);
        EngineHost.RegisterScene("CharacterMapScene", CharacterMapScene);
    }

    static void LogoScene()
    {
        // The persistent object: it keeps itself alive across scene loads.
        var persistent = new GameObject("PersistentObject");
        // Reg and DatabaseManager on this object are what GameManager.Awake reads later through
        // Reg.Instance and DatabaseManager.Instance, so the game scene relies on the logo scene
        // having run first.
        persistent.AddComponent<Reg>();
        persistent.AddComponent<DatabaseManager>();
        persistent.AddComponent<MessengerHelper>();
        Cameras(false);
        // Mask(false) leaves FadeStartSceneIconMask off, so this first scene does not open on the
        // icon mask.
        CameraTransitionMask mask = Mask(false);
        // The logo scene has no manager of its own; these three mask fields are the only route
        // onward shown here, naming MainMenuScene with a 1f delay.
        mask.AutoloadNextScene = true;
        mask.NextSceneName = "MainMenuScene";
        mask.SceneLoadDelay = 1f;
    }

    static void MainMenuScene()
    {
        Cameras(false);
        // The transition mask is made first and handed over, so the manager holds this scene's
        // only mask.
        Add<MainMenuManager>().CameraTransitionMask = Mask(true);
        Fill(Add<VersionDisplay>());
    }

    static void GameScene()
    {
        // Cameras(true) returns the main camera at index 0 and the UI camera at index 1, the order
        // the tracker's fields below rely on.
        Camera[] cameras = Cameras(true);
        CameraTransitionMask mask = Mask(true);
        new GameObject("ObjectPools");
        Add<ObjectPooler>();

        // The balls spawn here and become playable once inside its trigger area, which covers the
        // middle of the screen where the abilities act.
        var spawner = Add<BallSpawner>();
        spawner.gameObject.tag = "BallSpawner";
        // With the 6 by 6 box from Box, the spawner's trigger area spans x -3 to 3 and y -2.5 to
        // 3.5 around (0, 0.5), inside the cameras' y range of -5 to 5.
        spawner.transform.position = new Vector3(0, 0.5f, 0);
        Box(spawner.gameObject, 6, 6);

        var tracker = Add<BallLineTracker>();
        tracker.MainCamera = cameras[0];
        tracker.UICamera = cameras[1];
        // BallCountTextMesh is made by Fill and then starts inactive.
        Fill(tracker, "BallCountTextMesh");

        var game = Add<GameManager>();
        game.BallSpawner = spawner;
        game.BallLineTracker = tracker;

        var options = Add<Panel_Options>();
        // The confirmation window is a child of the options panel and is assigned before
        // Fill(options), because Fill skips fields that are already set and would otherwise make a
        // second, blank window.
        var confirm = Add<Panel_ConfirmationWindow>(options.transform);
        Fill(confirm);
        options.ConfirmationPanel = confirm;
        Fill(options, "OptionsPanel", "BlackOverlayMask");
        Fill(Add<Toggle_Sound>(options.transform));
        Fill(Add<Toggle_Music>(options.transform));

        var ui = Add<InterfaceManager>();
        ui.CameraTransitionMask = mask;
        ui.OptionsPanel = options;
        // This must hold the prefab from Assets.Register before Fill(ui) runs; if it were still
        // null, Fill would give the field a blank child named after it instead.
        ui.CharacterExperienceListingPrefab = Assets.ExperienceListing;
        // Fill must come before every Nest call, since Nest reads the objects out of the fields
        // that Fill has just set.
        Fill(ui, "IntroReadyGo_ReadyText", "IntroReadyGo_GoText", "LevelAbilityBonusText", "ExtraTimeBonusAlert",
            "ForzenTimeOverlay", "TimeRunningOutWarningBars", "GameContainerBlackMaskOverlay", "ComboEndWarningPanel",
            "CharacterUnlockPanel", "PreUnlockPanel", "PreUnlockCloseButton", "PostUnlockCharacterPanel",
            "PostUnlockCharacterRarity", "PostUnlockExperiencePanel", "CharacterExperiencePanel", "FeverModePanel",
            "FeverModeEffectStart", "ContainerMiddleFever", "OvertimeTitleText", "OvertimeSubtitleText",
            "OvertimeBlackMask", "GameOverBlackMask");
        // Each Nest moves whole subtrees, so the order below builds deeper chains:
        // PreUnlockCloseButton goes under PreUnlockPanel, that under CharacterUnlockPanel, and
        // that under GameOverPanel.
        Nest(ui, "CurrentScorePanel", "CurrentScoreText", "CurrentScoreGrayBackgroundText");
        Nest(ui, "CurrentTimePanel", "CurrentTimeText", "ExtraTimeBonusAlert", "ForzenTimeOverlay");
        Nest(ui, "CurrentComboPanel", "CurrentComboNumberText");
        Nest(ui, "ComboResultPanel", "ComboResultTextTitle", "ComboResultTextValue");
        Nest(ui, "CurrentCharacterPanel", "CurrentCharacterContainerIcon");
        Nest(ui, "IntroReadyGoPanel", "IntroReadyGo_ReadyText", "IntroReadyGo_GoText");
        Nest(ui, "OvertimePanel", "OvertimeTitleText", "OvertimeSubtitleText", "OvertimeBlackMask");
        Nest(ui, "FeverModePanel", "FeverModeCharacterImage", "FeverModeEffectStart");
        Nest(ui, "GameOverTimeUpPanel", "GameOverTimePanelText");
        Nest(ui, "PreUnlockPanel", "PreUnlockRewardQuality", "PreUnlockGiftBoxImage", "PreUnlockCloseButton");
        Nest(ui, "PostUnlockCharacterPanel", "PostUnlockCharacterImage", "PostUnlockCharacterRarity",
            "PostUnlockCharacterName", "PostUnlockCharacterDescription");
        Nest(ui, "PostUnlockExperiencePanel", "PostUnlockExperienceCharacterImage", "PostUnlockExperienceAmount");
        Nest(ui, "CharacterUnlockPanel", "PreUnlockPanel", "PostUnlockCharacterPanel", "PostUnlockExperiencePanel");
        Nest(ui, "CharacterExperiencePanel", "CharacterExperienceListingsFolder");
        // After this call, hiding GameOverPanel's children at 260 (GameOverBlackMask,
        // CharacterUnlockPanel, CharacterExperiencePanel) hides everything nested beneath them.
        Nest(ui, "GameOverPanel", "GameOverTimeUpPanel", "GameOverBlackMask", "CharacterUnlockPanel", "CharacterExperiencePanel");

        // Created after the line tracker and the game manager: its Start clears the tracker's line
        // and pauses the intro that the game manager's Start begins.
        var tutorial = Add<TutorialManager>();
        tutorial.CameraTransitionMask = mask;
        tutorial.BallSpawnPoint = spawner.transform;
        tutorial.BallLineTracker = tracker;
        // GameManager's field is set here, after the tutorial exists, rather than alongside the
        // spawner and tracker at 245.
        game.TutorialManager = tutorial;
        Fill(tutorial, "BlackMaskOverlay", "TutorailStepSelectedPanel", "TutorailStepSpecialBallsPanel", "TutorailStepBombPanel",
            "TutorailStepAbilityPanel", "TutorailStepOvertime", "TutorailExperiencePanel", "TutorialFinalPanel");

        Fill(Add<Button_CharacterAbility>());
        // The bump button gets the spawner's transform, not its BallSpawner component.
        Add<Button_ContainerBump>().BallSpawner = spawner.transform;

        var starfall = new GameObject("SpawnPoint_Starfall");
        starfall.tag = "SpawnPoint_Starfall";
        // With the cameras' half-height of 5 at y 0, y 5.5 lies just above the top edge of the
        // view.
        starfall.transform.position = new Vector3(2.5f, 5.5f, 0);

        var container = new GameObject("BallContainer");
        container.tag = "BallContainer";
        container.transform.position = new Vector3(0, -4.5f, 0);
        // The 20 by 1 trigger spans x -10 to 10 and y -5 to -4, along the bottom edge of the view;
        // Box also puts it on the Ignore Raycast layer.
        Box(container, 20, 1);

        Add<HUDFPS>();
        var rays = Add<TweenRotateSprite>("Effect_RotatingRays");
        rays.Duration = 4f;
        rays.gameObject.AddComponent<SpriteRenderer>();
        var fade = rays.gameObject.AddComponent<FadeInOutEffect>();
        fade.Enabled = true;
        fade.FadeDuration = 2f;
        fade.FadeFromAlpha = 0.3f;
        fade.FadeToAlpha = 0.8f;
        var rock = Add<Tween_RotatePunch>("CurrentCharacterRocking");
        rock.AnimationDelay = 0.5f;
        rock.RotationDistance = 15f;
        rock.RotateToZeroFirst = true;
        rock.RotationDuration = 1f;
        var scroller = Add<MatTextureScroller>("BackgroundScroller");
        scroller.AnimationSpeed = 0.1f;
        scroller.xMultiplier = 1f;
        scroller.yMultiplier = 0.5f;
        scroller.PlayOnWakeup = true;
        // The (Shader) cast picks the Material constructor that takes a shader, since a bare null
        // would match both that constructor and the one taking a material.
        scroller.gameObject.AddComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
        Add<DisableOnStart>();
        var title = new GameObject("GameTitleText");
        title.AddComponent<TMPro.TextMeshProUGUI>();
        var settings = title.AddComponent<TextMeshProSharedMaterialSettings>();
        settings.FontMaterial = new Material((Shader)null);
        settings.OutlineEnabled = true;
        settings.OutlineThickness = 0.2f;
        settings.OutlineColor = Color.black;
        settings.UnderlayEnabled = true;
        settings.UnderlayOffsetX = 0.5f;
        settings.UnderlayOffsetY = -0.5f;
        settings.UnderlaySoftness = 0.2f;
        settings.UnderlayColor = new Color(0, 0, 0, 0.5f);
        // This must follow Fill(ui), which made the CharacterExperiencePanel object assigned here.
        Add<Button_ClosePanel>().ParentPanel = ui.CharacterExperiencePanel;
    }

    static void CharacterMapScene()
    {
        Cameras(false);
        CameraTransitionMask mask = Mask(true);

        var scroll = new GameObject("ScrollRect");
        var scrollRect = scroll.AddComponent<ScrollRect>();
        scrollRect.viewport = (RectTransform)Child(scroll.transform, "Viewport").transform;
        scrollRect.content = (RectTransform)Child(scroll.transform, "Content").transform;
        // The ensure-visible helper sits on the same object as the ScrollRect, and it is this
        // component, not the ScrollRect, that the map manager's ScrollRect field receives.
        var ensureVisible = scroll.AddComponent<ScrollRectEnsureVisible>();

        var info = Add<CharacterInfoPanel>();
        Fill(info);
        // Deactivated after Fill, so the panel's children exist while it starts hidden.
        info.gameObject.SetActive(false);

        // The icons start before the map manager, which binds them to the unlocked characters.
        for (int i = 0; i < 16; i++)
        {
            var icon = Child(scrollRect.content, "CharacterMapIcon_" + i);
            icon.tag = "CharacterMapIcon";
            // Icons alternate sides down the content, e.g. icon 3 sits at (1, -4.5) and icon 4 at
            // (-1, -6).
            icon.transform.localPosition = new Vector3(i % 2 == 0 ? -1f : 1f, -1.5f * i, 0);
            Child(icon.transform, "IsNewPanel");
            Child(icon.transform, "Sprite").AddComponent<Image>();
            var button = icon.AddComponent<Button_ShowCharacterInfo>();
            button.ButtonOrderID = i;
            button.CharacterInfoPanel = info.transform;
            // CharacterInfoPanel is set first, so Fill leaves it alone and only makes
            // CharacterSelectedEffect (hidden) and any other unset fields.
            Fill(button, "CharacterSelectedEffect");
        }

        var exit = Add<Panel_ExitGame>();
        Fill(exit, "BlackOverlayMask", "ContentPanel");

        var map = Add<CharacterMapManager>();
        map.CameraTransitionMask = mask;
        map.ScrollRect = ensureVisible;
        map.ExitGamePanel = exit;
        Fill(map, "CurrentScoreContentPanel", "CurrentScoreBlackMaskOverlay", "HighScorePanel", "RateGameBlackMaskOverlay",
            "RateaGameContentPanel", "TutorialStepBlackMask", "TutorialStepPanel");
        Nest(map, "CurrentScoreContentPanel", "HighestScoreText", "WeeklyHighestScoreText", "LastScoreText");
        Nest(map, "HighScorePanel", "HighScoreContentPanel", "HighScoreBlackMaskOverlay", "CharacterImageTopLeft",
            "CharacterImageTopRight", "CharacterImageBottomLeft", "CharacterImageBottomRight", "HighScoreText");

        // The console's actions, in a debug build only, redraw the map's experience bar.
        if (EngineHost.IsDebugBuild)
        {
            // The type is found by name in the game's assembly, so this program needs no
            // compile-time reference to it.
            Type consoleType = typeof(Reg).Assembly.GetType("ConsoleActions");
            var console = (MonoBehaviour)new GameObject(consoleType.Name).AddComponent(consoleType);
            // map.CharacterExperienceBar was created by Fill(map) above; setting it before
            // Fill(console) keeps Fill from giving the console a separate blank bar.
            consoleType.GetField("ExperienceProgressBar").SetValue(console, map.CharacterExperienceBar);
            Fill(console);
        }
        Add<Button_DisplayLeaderboard>();
    }

    /// <summary>
    /// The main camera and, for the round, the UI camera: orthographic at (0, 0, -10).
    /// </summary>
    static Camera[] Cameras(bool withUI)
    {
        // The Select keeps the tag order, so the main camera always comes first.
        return (withUI ? new[] { "MainCamera", "UICamera" } : new[] { "MainCamera" }).Select(tag =>
        {
            var go = new GameObject(tag);
            go.tag = tag;
            go.transform.position = new Vector3(0, 0, -10);
            var camera = go.AddComponent<Camera>();
            // A size of 5 means a view from y -5 to 5 around the camera's y of 0.
            camera.orthographicSize = 5;
            return camera;
        }).ToArray();
    }

    /// <summary>
    /// The scene transition: fades in from the icon mask when the scene starts (fadeIn), and closes
    /// on the icon mask when leaving.
    /// </summary>
    static CameraTransitionMask Mask(bool fadeIn)
    {
        var mask = Add<CameraTransitionMask>();
        mask.StartZoomLevel = 40f;
        mask.EndZoomLevel = 0.5f;
        mask.FadeStartSceneIconMask = fadeIn;
        mask.FadeEndSceneIconMask = true;
        // The four named parts start inactive.
        Fill(mask, "MaskCamera", "MaskImageFolder", "LoadingText", "MaskMattFolder");
        return mask;
    }

    static void Box(GameObject go, float width, float height)
    {
        // The Ignore Raycast layer keeps the line tracker's Default-layer casts from hitting these
        // areas.
        go.layer = IgnoreRaycast;
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
    }

    static T Add<T>(string name = null) where T : Component
    {
        // With no name, the object is named after the component type, e.g. Add<HUDFPS>() makes an
        // object called HUDFPS.
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    static T Add<T>(Transform parent) where T : Component
    {
        // Uses Child, so the object is named after the type and sits under parent.
        return Child(parent, typeof(T).Name).AddComponent<T>();
    }

    public static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the local values, so a localPosition set afterwards is relative to
        // the parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Gives every unset public engine-object field of a behaviour a new child object named after
    /// the field (six for an array, one a rarity), with the field's component on it; a game
    /// behaviour made this way is filled too. The fields named in hidden start inactive.
    /// </summary>
    public static void Fill(MonoBehaviour behaviour, params string[] hidden)
    {
        // Only public instance fields are visited; private and static fields are never filled.
        foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            // Set fields are skipped, which is why scene code assigns references before calling
            // Fill.
            if (field.GetValue(behaviour) != null) continue;
            if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()))
            {
                Array items = Array.CreateInstance(type.GetElementType(), 6);
                // Array elements are named after the field plus their index, e.g. Icons0 to Icons5
                // for a field called Icons.
                for (int i = 0; i < 6; i++) items.SetValue(Made(behaviour.transform, field.Name + i, type.GetElementType()), i);
                field.SetValue(behaviour, items);
            }
            else if (type == typeof(GameObject))
            {
                field.SetValue(behaviour, Child(behaviour.transform, field.Name));
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                field.SetValue(behaviour, Made(behaviour.transform, field.Name, type));
            }
        }
        foreach (string name in hidden)
        {
            // Hiding runs after all fields are filled, so the named fields already hold objects.
            foreach (Component c in Parts(behaviour, name)) c.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the objects of the named fields under the object of the parent field, as they sit in
    /// the scene's hierarchy (a hidden panel hides what it holds).
    /// </summary>
    static void Nest(MonoBehaviour behaviour, string parent, params string[] children)
    {
        // For an array field, the first element becomes the parent.
        Transform to = Parts(behaviour, parent).First().transform;
        foreach (string name in children)
        {
            // Every element of an array field is moved, not just the first.
            foreach (Component c in Parts(behaviour, name)) c.transform.SetParent(to, false);
        }
    }

    static Component[] Parts(MonoBehaviour behaviour, string field)
    {
        object value = behaviour.GetType().GetField(field).GetValue(behaviour);
        // A single component is wrapped in a one-item array so that callers can loop over both
        // cases alike.
        return value is Array ? ((Array)value).Cast<Component>().ToArray() : new[] { (Component)value };
    }

    static Component Made(Transform parent, string name, Type type)
    {
        GameObject go = Child(parent, name);
        // Transform fields get the new child's own transform, with no component added.
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        // The progress bars read the energy bar beside them.
        if (type == typeof(ExperienceProgressBar) || type == typeof(MagicAbilityProgressBar)) go.AddComponent<EnergyBar>();
        Component c = go.AddComponent(type);
        // Only types from the game's assembly are filled recursively, so engine components such as
        // SpriteRenderer get no children.
        if (type.Assembly == typeof(Reg).Assembly) Fill((MonoBehaviour)c);
        return c;
    }
}
