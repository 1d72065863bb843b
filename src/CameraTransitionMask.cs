/*
 * Runs the transitions into and out of a scene. The icon-mask version zooms the mask camera's
 * orthographic size between EndZoomLevel and StartZoomLevel, and the matte version fades a black
 * sprite's alpha. Awake starts whichever entry effects the Fade flags select. With
 * AutoloadNextScene set, Start waits SceneLoadDelay seconds, then plays one exit effect and
 * switches to NextSceneName when it ends. Every sequence ends in TrySafeCallBack, which invokes
 * CallOnComplete and then clears it, so each subscribed handler runs once.
 */
using System;
using System.Collections;
using DG.Tweening;
using Edelweiss.Coroutine;
using UnityEngine;

public class CameraTransitionMask : MonoBehaviour {

    [Header("Icon Mask Folders")]
    public Camera MaskCamera;
    public Transform MaskImageFolder;
    public Transform LoadingText;
    public float StartZoomLevel;
    public float EndZoomLevel;

    [Header("Matt Mask Folders")]
    public Transform MaskMattFolder;
    public SpriteRenderer MaskMattImage;

	[Header("Fade Actions")]
    public bool FadeStartSceneIconMask;
    public bool FadeEndSceneIconMask;
    public bool FadeStartSceneMattMask;
    public bool FadeEndSceneMattMask;

	[Header("Auto Loading")]
    public bool AutoloadNextScene;
    public string NextSceneName;
    public float SceneLoadDelay;
    [HideInInspector]
    public Action CallOnComplete;

    [Header("Fade Times")]
    public float FadeStartSceneTime = 1f;
    public float FadeEndSceneTime = 1f;

    private void Awake() {
        if(this.FadeStartSceneIconMask) {
            // The icon-mask objects are shown before the entry sequence starts; that sequence
            // hides the camera, the mask images and the loading text again.
            this.MaskCamera.gameObject.SetActive(true);
            this.MaskImageFolder.gameObject.SetActive(true);
            this.LoadingText.gameObject.SetActive(true);
            this.TransitionIconStartScene();
        }

        if (this.FadeStartSceneMattMask) {
            this.MaskMattFolder.gameObject.SetActive(true);
            this.TransitionMattStartScene();
        }
    }

    // Use this for initialization
    void Start () {
        // With autoload, the scene switch is hooked to the end transition's completion, after
        // SceneLoadDelay seconds, so the start transition's completion does not run it.
        if (this.AutoloadNextScene) {
            this.StartSafeCoroutine(WaitAndLoadScene(this.SceneLoadDelay));
        }
	}

    IEnumerator WaitAndLoadScene(float wait) {
        yield return new WaitForSeconds(wait);
        this.CallOnComplete += TryAutoSwitchScene;

        // If both end flags are set, the icon exit is used. If neither is set, no sequence calls
        // the handler, so the scene never switches from here.
        if (this.FadeEndSceneIconMask) {
            this.TransitionIconEndScene();
        }else if (this.FadeEndSceneMattMask) {
            this.TransitionMattEndScene();
        }
    }

    public void TransitionIconStartScene() {
        //Icon Sequence
        this.MaskCamera.orthographicSize = EndZoomLevel;
        this.MaskCamera.clearFlags = CameraClearFlags.Color;

        var iconSequence = DOTween.Sequence();
        iconSequence.AppendInterval(0.3f);
        // The depth-only clear lets the scene show through the mask while it zooms back out.
        iconSequence.AppendCallback(() => this.MaskCamera.clearFlags = CameraClearFlags.Depth);
        iconSequence.AppendCallback(() => this.LoadingText.gameObject.SetActive(false));
        iconSequence.Append(this.MaskCamera.DOOrthoSize(StartZoomLevel, FadeEndSceneTime));
        iconSequence.AppendCallback(() => this.MaskCamera.gameObject.SetActive(false));
        iconSequence.AppendCallback(() => this.MaskImageFolder.gameObject.SetActive(false));
		iconSequence.AppendInterval(0.3f);
        iconSequence.AppendCallback(() => TrySafeCallBack());
	}

    public void TransitionIconEndScene() {
	    // KillAll must run before the sequence below is built, or it would stop this exit sequence
	    // as well.
	    DOTween.KillAll();
        Messenger.Cleanup();
        this.MaskCamera.gameObject.SetActive(true);
        this.MaskImageFolder.gameObject.SetActive(true);
        this.MaskCamera.orthographicSize = StartZoomLevel;


	    //Icon Sequence
	    var iconSequence = DOTween.Sequence();
	    iconSequence.Append(this.MaskCamera.DOOrthoSize(EndZoomLevel, FadeStartSceneTime));
	    // The solid-colour clear comes back once the zoom has covered the screen, and then the
	    // loading text is shown.
	    iconSequence.AppendCallback(() => this.MaskCamera.clearFlags = CameraClearFlags.Color);
	    iconSequence.AppendCallback(() => this.LoadingText.gameObject.SetActive(true)); 
	    iconSequence.AppendInterval(0.3f);
	    iconSequence.AppendCallback(() => TrySafeCallBack());
	}

    public void TransitionMattStartScene() {

        //Matt sequence
        this.MaskCamera.gameObject.SetActive(true);
        this.MaskMattFolder.gameObject.SetActive(true);
        // The matte starts fully opaque and fades to transparent, revealing the scene.
        this.MaskMattImage.color = new Color(0, 0, 0, 1);

        var mattSequence = DOTween.Sequence();
        mattSequence.Append(this.MaskMattImage.DOFade(0, FadeStartSceneTime));
        mattSequence.AppendInterval(0.3f);
        mattSequence.AppendCallback(() => TrySafeCallBack());
    }

    public void TransitionMattEndScene() {
        DOTween.KillAll();
	    Messenger.Cleanup();
        this.MaskCamera.gameObject.SetActive(true);
        this.MaskMattFolder.gameObject.SetActive(true);
        // The matte starts fully transparent and fades to opaque, covering the scene.
        this.MaskMattImage.color = new Color(0, 0, 0, 0);



        //Matt sequence
        var mattSequence = DOTween.Sequence();
        mattSequence.Append(this.MaskMattImage.DOFade(1, FadeEndSceneTime));
        mattSequence.AppendInterval(0.3f);
        mattSequence.AppendCallback(() => TrySafeCallBack());
    }

    private void TrySafeCallBack() {
        if (this.CallOnComplete != null)
            this.CallOnComplete();

        // Clearing after the invoke stops a later transition from running the same handlers again,
        // including the scene switch.
        this.CallOnComplete = null;
    }

    private void TryAutoSwitchScene() {
        BootController.SwitchScene(this.NextSceneName);
    }
}
