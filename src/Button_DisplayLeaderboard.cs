/*
 * Opens the leaderboard from a button click. It connects to Google Play first if the player is not
 * connected, then loads the leaderboards. Once they load, it submits the stored highest score and
 * shows the leaderboard. A second path reports the score to Game Center after authentication and
 * shows the Game Center leaderboard once the submission succeeds, with a popup on any failure.
 */
using UnityEngine;

public class Button_DisplayLeaderboard : MonoBehaviour {

	public void ButtonLeaderboardClicked()
    {
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;

        //if we are already connected we will not try to login again
        if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
            // When already connected, no connection event will come, so the handler is called
            // directly; it also removes the connection handlers that were just added.
            OnPlayerConnected();
        } else {
            GooglePlayConnection.Instance.Connect();
        }
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
        // Each click adds both connection handlers again, so the first event of a connection
        // removes them.
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
        if(result.IsSuccess) {
            OnPlayerConnected();
        } else {
            //Connection failed 
            Debug.Log("Connection failed with code: " + result.code.ToString());
        }
    }

    void OnPlayerConnected() {
        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
        //we can submit and load leaderboards from this moment
        GooglePlayManager.Instance.LoadLeaderBoards();
    }

    void OnLeaderBoardsLoaded(GooglePlayResult result) {
        // Removed on the first result whether the load succeeded or not; a failed load shows
        // nothing.
        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;

        if(result.IsSucceeded) {
            long highScore = Reg.Instance.HighestScore;
            // A highest score of 0 or less is not submitted, but the leaderboard is still shown.
            if(highScore > 0)
            {
                GooglePlayManager.Instance.SubmitScore("leaderboard_catsumus_high_scores", highScore);
            }
            GooglePlayManager.Instance.ShowLeaderBoard("leaderboard_catsumus_high_scores");
        }
    }

    private void OnAuthFinished(ISN_Result res) {
        if (res.IsSucceeded) {
            try {
                // Subscribed before reporting so that the result of this report reaches
                // OnScoreSubmitted, which shows the leaderboard.
                GameCenterManager.OnScoreSubmitted += OnScoreSubmitted;
                long highScore = Reg.Instance.HighestScore;
                GameCenterManager.ReportScore(highScore, "leaderboard_catsumus_high_scores", 0L); 
            }
            catch (System.Exception) {
                // Any exception from subscribing or reporting gets the same popup as a failed
                // authentication.
                IOSNativePopUpManager.showMessage("Game Center Error.", "iOS Game Center encounterd an error. Please try again later.");
                }
        } else {
            IOSNativePopUpManager.showMessage("Game Center Error.", "iOS Game Center encounterd an error. Please try again later.");
        }
    }

    private void OnScoreSubmitted (GK_LeaderboardResult result) {
		if (result.IsSucceeded) {
            try {
                GameCenterManager.ShowLeaderboard("leaderboard_catsumus_high_scores");
            }
            catch (System.Exception) {
                IOSNativePopUpManager.showMessage("Game Center Error.", "iOS Game Center encounterd an error. Please try again later.");
                }
		} else {
            IOSNativePopUpManager.showMessage("Game Center Error.", "iOS Game Center encounterd an error. Please try again later.");
        }
    }
}
