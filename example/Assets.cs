// The start program's assets: the prefabs the game loads from Resources/ObjectPool and the
// sprites under Resources/BaseTextures, made in code with the children and components the scripts
// look up on them (the sprites are blank placeholders).
using System;
using TMPro;
using UnityEngine;

static class Assets
{
    /// <summary>
    /// The row prefab of the game-over experience list (InterfaceManager's field).
    /// </summary>
    public static Transform ExperienceListing { get; private set; }

    public static void Register()
    {
        for (int i = 0; i <= 20; i++)
        {
            Sprite("BallTilemap_" + i);
            Sprite("BallTilemap_Selected_" + i);
            Sprite("BallTilemap_Linked_" + i);
        }
        for (int i = 0; i < 16; i++)
        {
            Sprite("CharacterMapTilemap_" + i);
            Sprite("CharacterMapTilemap_Blink_" + i);
        }
        foreach (string name in Enum.GetNames(typeof(Constants.Pooling)))
        {
            EngineHost.RegisterResource("ObjectPool/" + name, Prefab(name));
        }

        GameObject listing = EngineHost.NewAsset("CharacterExperienceListing");
        Scenes.Fill(listing.AddComponent<CharacterExperienceListing>());
        ExperienceListing = listing.transform;
    }

    static void Sprite(string name)
    {
        EngineHost.RegisterResource("BaseTextures/" + name, new Sprite(name));
    }

    static GameObject Prefab(string name)
    {
        GameObject a = EngineHost.NewAsset(name);
        switch (name)
        {
            case "GameBall":
                a.tag = "GameBall";
                // A small collider: with no physics to push the balls of a wave apart, they stay
                // where they spawn, and a finger line must still find its way between them.
                Circle(a, 0.15f, false);
                a.AddComponent<Rigidbody2D>();
                var ball = a.AddComponent<GameBall>();
                ball.BallSpriteRenderer = Scenes.Child(a.transform, "Sprite").AddComponent<SpriteRenderer>();
                ball.ColliderOverlapRadius = 1f;
                Scenes.Child(a.transform, "Effect_Ball_Selected");
                Scenes.Child(a.transform, "Effect_Ball_Selected_Combo");
                Scenes.Child(a.transform, "Effect_Ball_MagicType");
                break;
            case "BallBombAimingOverlay":
                a.AddComponent<BombAimingOverlay>().MaxDistance = 1.5f;
                break;
            case "Effect_Ability_BiteAttack":
            case "Effect_Ability_NinjaAttack":
                Zone(a, 1.5f);
                a.AddComponent<DestroyBlocksThinker>();
                break;
            case "Effect_Ability_MagicBall":
                Zone(a, 1f);
                a.AddComponent<DestroyBlocksThinker>();
                break;
            case "Effect_Ability_Cupcake":
                // Drags the ball it is dropped on into the line that the ability then releases.
                Zone(a, 0.3f);
                a.AddComponent<DestroyBlocksThinker>();
                a.AddComponent<DisableAfterTime>().Timeout = 2f;
                break;
            case "Effect_Ability_Eggfall":
                Zone(a, 0.3f);
                a.AddComponent<EggThinker>();
                break;
            case "Effect_Ability_Starfall":
                a.tag = "AbilityBall";
                Circle(a, 0.3f, true);
                a.AddComponent<StarThinker>();
                break;
            case "Effect_Ball_Destroyed":
                a.AddComponent<ParticleSystem>().duration = 1f;
                a.AddComponent<DisableParticleOnComplete>();
                break;
            case "Effect_CharacterAbility_HattyCatty":
                Scenes.Child(a.transform, "Number").AddComponent<TextMeshPro>();
                Scenes.Child(a.transform, "Text").AddComponent<TextMeshPro>();
                break;
            case "Effect_CharacterAbility_HorizontalBeamShot":
                GameObject foreground = Scenes.Child(a.transform, "Foreground");
                foreground.layer = Scenes.IgnoreRaycast;
                foreground.AddComponent<SpriteRenderer>();
                var beam = foreground.AddComponent<BoxCollider2D>();
                beam.size = new Vector2(8, 2);
                beam.isTrigger = true;
                foreground.AddComponent<DestroyBlocksThinker>();
                Scenes.Child(a.transform, "Background").AddComponent<SpriteRenderer>();
                break;
            case "TextBallPoints":
                a.AddComponent<TextMeshPro>();
                Scenes.Child(a.transform, "TextBallPointsDescription").AddComponent<TextMeshPro>();
                break;
            case "TextBallExplodeCount":
            case "TextExtraTime":
                a.AddComponent<TextMeshPro>();
                break;
            case "TextLevelup":
                a.AddComponent<TextMeshProUGUI>();
                break;
            case "Effect_Points_Trail":
                break;
            default:
                // The short effects (destroyed background, pickups, egg hits, the scrappy cat's).
                a.AddComponent<DisableAfterTime>().Timeout = 1f;
                break;
        }
        return a;
    }

    /// <summary>
    /// A trigger area on the Ignore Raycast layer, so the line tracker's casts see only balls.
    /// </summary>
    static void Zone(GameObject go, float radius)
    {
        go.layer = Scenes.IgnoreRaycast;
        Circle(go, radius, true);
    }

    static void Circle(GameObject go, float radius, bool trigger)
    {
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        circle.isTrigger = trigger;
    }
}
