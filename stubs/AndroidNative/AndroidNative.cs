// Stand-in for the Android Native plug-in: banner ads, Google Play sign-in and leaderboards, share and dialog results.
// Plain stand-ins: nothing is shown or sent; ad and leaderboard calls print a stand-in line.
using System;
using UnityEngine;

/// <summary>
/// Imitates ad, sign-in and leaderboard calls with no device or network: banner and leaderboard
/// calls only print a line through EngineHost, Init and AddKeyword do nothing, Connect marks the
/// player connected and raises both sign-in events at once, and LoadLeaderBoards reports success
/// straight away.
/// </summary>
public enum GADBannerSize
{
    SMART_BANNER
}

public static class GoogleMobileAd
{
    public static void Init()
    {
    }

    public static void AddKeyword(string keyword)
    {
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        EngineHost.Print("ad banner");
        return new GoogleMobileAdBanner();
    }
}

public class GoogleMobileAdBanner
{
    public bool ShowOnLoad { get; set; } = true;

    public void Show()
    {
        EngineHost.Print("ad show");
    }

    public void Hide()
    {
        EngineHost.Print("ad hide");
    }

    public void Refresh()
    {
        EngineHost.Print("ad refresh");
    }
}

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTED
}

public class GooglePlayConnectionResult
{
    public GooglePlayConnectionResult(bool isSuccess, int code)
    {
        IsSuccess = isSuccess;
        this.code = code;
    }

    public bool IsSuccess { get; }

    public int code;
}

public class GooglePlayConnection
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
    public static event Action ActionPlayerConnected = delegate { };

    public static GooglePlayConnection Instance { get; } = new GooglePlayConnection();

    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    /// <summary>Signs in at once: the state becomes connected and both events are raised.</summary>
    public void Connect()
    {
        State = GPConnectionState.STATE_CONNECTED;
        ActionConnectionResultReceived(new GooglePlayConnectionResult(true, 0));
        ActionPlayerConnected();
    }
}

public class GooglePlayResult
{
    public GooglePlayResult(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; }
}

public class GooglePlayManager
{
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded = delegate { };

    public static GooglePlayManager Instance { get; } = new GooglePlayManager();

    public void LoadLeaderBoards()
    {
        ActionLeaderboardsLoaded(new GooglePlayResult(true));
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        EngineHost.Print("leaderboard submit " + leaderboardId + " " + score);
    }

    public void ShowLeaderBoard(string leaderboardId)
    {
        EngineHost.Print("leaderboard show " + leaderboardId);
    }
}

public class AN_PlusShareResult
{
    public AN_PlusShareResult(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; }
}

public enum AndroidDialogResult
{
    CLOSED
}
