/*
 * Drives the main menu scene: saved state is loaded on wake, and the play button fades the music
 * and runs the camera transition, whose completion switches to the game scene while the tutorial
 * is enabled or to the character map otherwise.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
public class MainMenuManager : MonoBehaviour {
	public CameraTransitionMask CameraTransitionMask;

	void Awake()
	{
		Reg.Instance.Load();
	}

	public void ButtonLoadGameScene()
	{
		MasterAudio.FadeAllPlaylistsToVolume(0,1);
		// Subscribed before the transition starts so the scene switch runs when it completes.
		CameraTransitionMask.CallOnComplete += SwitchSceneOnComplete;
		CameraTransitionMask.TransitionIconEndScene();
	}

	public void SwitchSceneOnComplete()
	{
		Reg.Instance.InitBannerAd();

		if( Reg.Instance.Tutorial_Enabled == true )

		{
			Reg.Instance.RefreshBannerAd();
			BootController.SwitchScene("GameScene");
		}

		else
		{
			BootController.SwitchScene("CharacterMapScene");
		}

	}

	public void ButtonClickedFacebook()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio");
	}
	
	public void ButtonClickedTwitter()
	{
		Application.OpenURL("https://twitter.com/examplestudio");
	}
}
