/// <summary>
/// Ball type ids of the special balls. The collectible characters use 0 to 15. These are int
/// constants, not an enum, because callers compare them with GameBall.GetBallType().
/// </summary>
public static class BallType
{
    public const int Magic = 16;
    public const int Bomb = 17;
    public const int Egg = 18;
    public const int EggSmall = 19;
    public const int Fire = 20;
}
