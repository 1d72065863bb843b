// Stand-in for the iOS Native plug-in: the Game Center types of the leaderboard button, only so the game compiles.
using System;

public class ISN_Result
{
    public ISN_Result(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; }
}

public class GK_LeaderboardResult : ISN_Result
{
    public GK_LeaderboardResult(bool isSucceeded) : base(isSucceeded)
    {
    }
}

public static class GameCenterManager
{
    public static event Action<GK_LeaderboardResult> OnScoreSubmitted = delegate { };

    public static void ReportScore(long score, string leaderboardId, long context)
    {
    }

    public static void ShowLeaderboard(string leaderboardId)
    {
    }
}

public static class IOSNativePopUpManager
{
    public static void showMessage(string title, string message)
    {
    }
}
