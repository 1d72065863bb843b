namespace Constants
{
    /// <summary>
    /// Names of the messages sent through Messenger. Callers pass ToString() as the message name.
    /// </summary>
    public enum Messages
    {
        Balls_Combo_Started,
        Balls_Combo_Updated,
        Balls_Line_Created,
        Balls_Line_Destroyed_Started,
        Balls_Line_Destroyed_Ended,
        CharacterAbility_OnStart,
        CharacterAbility_OnIntroCompleted,
        CharacterAbility_OnFinish,
        Global_GameStarted,
        Global_GameEnded,
        Global_GamePaused,
        Global_GameResumed,
        Interface_MusicToggled,
        Interface_SoundToggled,
        LevelAbility_TimeAdded,
        LevelAbility_TimeFrozen_OnStart,
        LevelAbility_TimeFrozen_OnFinish,
        Level_GameTime_Added,
        Level_Points_Updated
    }

    /// <summary>
    /// Physics layer names.
    /// </summary>
    public enum Layer
    {
        Default
    }

    /// <summary>
    /// Object tag names.
    /// </summary>
    public enum Tags
    {
        GameBall
    }

    /// <summary>
    /// Object pool group names. Each one is a prefab under Resources/ObjectPool/, and GameManager
    /// makes one pool for every name.
    /// </summary>
    public enum Pooling
    {
        GameBall,
        BallBombAimingOverlay,
        Effect_Ability_BiteAttack,
        Effect_Ability_Cupcake,
        Effect_Ability_Eggfall,
        Effect_Ability_MagicBall,
        Effect_Ability_NinjaAttack,
        Effect_Ability_Starfall,
        Effect_Ball_Destroyed,
        Effect_Ball_Destroyed_Background,
        Effect_CharacterAbility_HattyCatty,
        Effect_CharacterAbility_HorizontalBeamShot,
        Effect_CharacterAbility_ScrappyCat,
        Effect_Egg_Hit,
        Effect_Pickup_Generic,
        Effect_Points_Trail,
        TextBallExplodeCount,
        TextBallPoints,
        TextExtraTime,
        TextLevelup
    }

    /// <summary>
    /// A character's gender, which picks the voice of its ability.
    /// </summary>
    public enum Gender
    {
        Female,
        Male
    }
}
