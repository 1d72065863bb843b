using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An exit dialog. Opening it pauses the game through InterfaceManager, Cancel unpauses it, and
/// Confirm quits the application. The _isActive flag makes a repeated open or cancel do nothing, so
/// each pause is paired with one unpause.
/// </summary>
public class Panel_ExitGame : MonoBehaviour {

    public Image BlackOverlayMask;
    public Transform ContentPanel;
    private bool _isActive;

    public void ShowExitPanel() {
        // Opening the dialog again while it is open neither requests the pause a second time nor
        // restarts the animation.
        if (!this._isActive) {

            this._isActive = true;

            this.ContentPanel.gameObject.SetActive(true);
            this.BlackOverlayMask.gameObject.SetActive(true);
            this.ContentPanel.transform.localScale = Vector3.zero;
            this.BlackOverlayMask.color = new Color(0, 0,0,0);
            // The null check lets the dialog open without pausing anything when no
            // InterfaceManager exists.
            if (InterfaceManager.Instance != null) {
                InterfaceManager.Instance.ToggleGamePaused(true);
            }
            var sequence = DOTween.Sequence();
            sequence.Append(this.BlackOverlayMask.DOFade(0.5f, 0.5f));
            sequence.Join(this.ContentPanel.transform.DOScale(new Vector3(1,1,1), 0.5f)).SetEase(Ease.OutBounce);
            sequence.Play();
        }
    }

    /// <summary>
    /// Cancel hides the panel and unpauses the game that opening it paused.
    /// </summary>
    public void CancelButton() {
        // Acting only while open means Cancel never unpauses a game that this dialog did not
        // pause.
        if (this._isActive) {
            this.ContentPanel.gameObject.SetActive(false);
            this.BlackOverlayMask.gameObject.SetActive(false);
            this._isActive = false;
            if (InterfaceManager.Instance != null) {
                InterfaceManager.Instance.ToggleGamePaused(false);
            }
        }
    }

    public void ConfirmButton() {
        // Application.Quit does nothing inside the Unity editor.
        Application.Quit();
    }
}
