/*
 * Holds popup text and reports results to ActionComplete subscribers; dismissal reports CLOSED,
 * then destroys the popup's GameObject.
 */
using UnityEngine;

public class BaseAndroidPopup : MonoBehaviour
{
    public string title;
    public string message;

    /// <summary>
    /// The empty initial handler lets the event be raised without subscribers.
    /// </summary>
    public event System.Action<AndroidDialogResult> ActionComplete = (result) => { };

    public void onDismissed(string data) {
        ActionComplete(AndroidDialogResult.CLOSED);
        GameObject.Destroy(gameObject);
    }

    protected void DispatchAction(AndroidDialogResult res) {
        ActionComplete(res);
    }
}
