/*
 * Runs the options panel. At start it applies the saved sound and music settings to MasterAudio,
 * then mutes, unmutes and saves them whenever the toggles broadcast a message. Opening fades in an
 * overlay and scales the panel up while pausing the game; closing hides both at once and unpauses.
 * The reset and leave buttons first open a confirmation window and subscribe the matching action
 * to its confirm event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Panel_Options : MonoBehaviour
{
    #region Canvas Panels and Elements
    public CanvasGroup OptionsPanel;
    public Image BlackOverlayMask;
    public Panel_ConfirmationWindow ConfirmationPanel;
    #endregion
    /// <summary>
    /// Guards against showing or hiding twice, which would tween again or toggle the pause twice.
    /// </summary>
    private bool _isActive;

    private void Awake()
    {
		// listen for sound settings toggling
        Messenger.AddListener<GenericMessage>(Constants.Messages.Interface_SoundToggled.ToString(), ToggleSound);
        // listen for music settings toggling
        Messenger.AddListener<GenericMessage>(Constants.Messages.Interface_MusicToggled.ToString(), ToggleMusic);

        _isActive = false;
        // The confirmation window stays hidden until one of the buttons opens it.
        ConfirmationPanel.gameObject.SetActive(false);
    }

	private void Start()
    {
        // Init audio toggles
        if (Reg.Instance.SoundEnabled)
        {
            DarkTonic.MasterAudio.MasterAudio.MixerMuted = false;
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.MixerMuted = true;
        }

        if (Reg.Instance.MusicEnabled)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted = false;
        } else {
            DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted = true;
        }
    }

    #region Toggle Audio

    private void ToggleSound(GenericMessage message)
    {
        var isOn = message.BoolValue;
        // MasterAudio takes a muted flag, so it is the inverse of the toggle's enabled value.
        DarkTonic.MasterAudio.MasterAudio.MixerMuted = !isOn;

        Reg.Instance.SoundEnabled = isOn;
		// Saved on every toggle, so the choice survives a restart.
		Reg.Instance.Save();
    }

    private void ToggleMusic(GenericMessage message)
    {
        var isOn = message.BoolValue;
        DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted = !isOn;
		Reg.Instance.MusicEnabled = isOn;
        Reg.Instance.Save();
    }
    #endregion

    #region Show Options Window
    public void ShowOptionsPanel()
    {
        if (_isActive == false)
        {
            _isActive = true;
            OptionsPanel.gameObject.SetActive(true);
            BlackOverlayMask.gameObject.SetActive(true);
            // Starting at zero scale with a transparent overlay makes the tween grow the panel
            // from nothing.
            OptionsPanel.transform.localScale = Vector3.zero;
            BlackOverlayMask.color = new Color(0, 0, 0, 0);

            // InterfaceManager may be absent in some scenes, so pausing is skipped there.
            if (InterfaceManager.Instance != null)
            {
                InterfaceManager.Instance.ToggleGamePaused(true);
            }

            Sequence showOptionPanelSequence = DOTween.Sequence();
            showOptionPanelSequence.Append(BlackOverlayMask.DOFade(0.5f, 0.5f));
            // The overlay fades to half alpha over 0.5 s while the panel scales to full size in
            // parallel; SetEase is applied to the returned sequence, so the bounce eases the whole
            // sequence.
            showOptionPanelSequence.Join(OptionsPanel.transform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.5f)).SetEase(Ease.OutBounce);
            showOptionPanelSequence.Play();
        }
    }

    public void HideOptionsPanel()
    {
        if (_isActive)
        {
            // Hiding is immediate, with no reverse tween.
            OptionsPanel.gameObject.SetActive(false);
            BlackOverlayMask.gameObject.SetActive(false);
            _isActive = false;

            if (InterfaceManager.Instance != null)
            {
                InterfaceManager.Instance.ToggleGamePaused(false);
            }
        }
    }
    #endregion

    #region Buttons

    public void Button_ResetTutorial()
    {
        // The chosen action runs only when the player confirms in the window.
        ConfirmationPanel.OnConfirmClickEvent += ResetTutorial;
        OpenConfirmationWindow("Are you sure you want to turn the tutorial back on?");
    }

    public void Button_ResetData()
    {
        ConfirmationPanel.OnConfirmClickEvent += ResetData;
        OpenConfirmationWindow("Are you sure you want to DELETE your progress? THIS CANNOT BE REVERSED!");
    }

    public void Button_BackToMap()
    {
        ConfirmationPanel.OnConfirmClickEvent += BackToMap;
        OpenConfirmationWindow("Are you sure you want to leave?");
    }
    #endregion

    #region Call backs

    private void OpenConfirmationWindow(string message)
    {
        ConfirmationPanel.SetConfirmationWindowMessage(message);
        ConfirmationPanel.gameObject.SetActive(true);
    }

    public void ResetTutorial()
    {
        // The re-enabled tutorial flag is saved before ResetProperties is called.
        Reg.Instance.Tutorial_Enabled = true;
        Reg.Instance.Save();
        Reg.Instance.ResetProperties();
        // Running tweens are killed without completing, and Messenger listeners are cleared,
        // before the scene changes.
        DOTween.KillAll(false);
        Messenger.Cleanup();

		BootController.SwitchScene("LogoScene");
    }

    public void ResetData()
    {
        DOTween.KillAll(false);
        Messenger.Cleanup();

        Reg.Instance.AppDataReset();
        BootController.SwitchScene("LogoScene");
    }


    public void BackToMap()
    {
        DOTween.KillAll(false);
        Messenger.Cleanup();

		// The banner ad is hidden before switching to the map scene.
		Reg.Instance.HideBannerAd();
		BootController.SwitchScene("CharacterMapScene");
    }
    #endregion
}
