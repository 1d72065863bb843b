using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A modal yes/no window. A caller sets the message and OnConfirmClickEvent, and enabling the
/// object fades the overlay in to half alpha while the window bounces in from zero scale. Confirm
/// runs the stored action but does not hide the window. Cancel clears the action and hides both the
/// window and the overlay.
/// </summary>
public class Panel_ConfirmationWindow : MonoBehaviour {
    public Action OnConfirmClickEvent;
    public TextMeshProUGUI ConfirmationMessage;
    public Image BlackMaskOverlay;
   
    private void OnEnable() {
        this.BlackMaskOverlay.gameObject.SetActive(true);
        this.BlackMaskOverlay.DOFade(0.5f, 0.5f);
        this.transform.localScale = Vector3.zero;
        this.transform.DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.OutBounce);

    }

    private void OnDisable() {
        
    }

    public void OnConfirmButtonClick() {
        // OnConfirmClickEvent must be set before this button is pressed, and closing the window is
        // left to that action.
        this.OnConfirmClickEvent();
    }

    public void OnCancelButtonClick() {
        // A cancelled action must not run on the next confirm.
        this.OnConfirmClickEvent = null;
        this.BlackMaskOverlay.gameObject.SetActive(false);
        this.gameObject.SetActive(false);     
    }

    public void SetConfirmationWindowMessage(string message) {
        this.ConfirmationMessage.text = message;
    }

}
