/*
 * Drives the character map scene: Awake loads saved data and resolves the current character, then
 * Start fills the map with one icon per unlocked character and centres the scroll view on the
 * current one. Start also queues delayed popups (new high score, first-run tutorial), each guarded
 * by a saved Reg flag, and refreshes the banner ad at most every 120 seconds of play time. A
 * self-rescheduling coroutine makes a random visible icon blink, more often as more characters
 * unlock. Button handlers open and close the score, high-score and rate-game panels with DOTween
 * fades and bounces, and start the scene change through the camera transition mask.
 */
using System;
using Edelweiss.Coroutine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using DG.Tweening;

public class CharacterMapManager : MonoBehaviour
{
    public static CharacterMapManager Instance{get {return _characterMapManager;}}
    static CharacterMapManager _characterMapManager = null;
    /// <summary>
    /// Registers the scene singleton (a second copy logs an error but still takes over), loads
    /// saved data, then looks up the current character by its save key so GenerateMapIcons can read
    /// its sprite and experience in Start.
    /// </summary>
    void Awake(){
        if(_characterMapManager != null){
            Debug.LogError(gameObject.name + ": error: already initialized",this);
        }
        _characterMapManager = this;
        _characterMath = new CharacterMath();
        Reg.Instance.Load();

        Reg.Instance.CurrentCharacter = DatabaseManager.Instance.GetAllCharacters().FirstOrDefault(q=>q.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID);

        // The banner is shown after the transition mask completes only when no high-score popup is
        // pending; otherwise ButtonHideHighScorePanel shows it once that popup has been closed.
        if(!Reg.Instance.PlayerSetNewHighScore){
            CameraTransitionMask.CallOnComplete += Reg.Instance.ShowBannerAd;
        }
    }
    [Header("One Off Panels")]
    public RectTransform InterfaceBottomPanel;

    public CameraTransitionMask CameraTransitionMask;

    public Panel_ExitGame ExitGamePanel;
    public TMPro.TextMeshProUGUI CatsumusCollectedText;
    public ScrollRectEnsureVisible ScrollRect;
    [Header("Current Character Top Panel")]
    public Image CurrentCharacterTopBarImage;
    public ExperienceProgressBar CharacterExperienceBar;

    [Header("Current Score Panel")]
    public Transform CurrentScorePanel;
    public Transform CurrentScoreContentPanel;
    public Image CurrentScoreBlackMaskOverlay;
    public TMPro.TextMeshProUGUI HighestScoreText;
    public TMPro.TextMeshProUGUI WeeklyHighestScoreText;
    public TMPro.TextMeshProUGUI LastScoreText;
    [Header("High Score Panel")]
    public Transform HighScorePanel;
    public Transform HighScoreContentPanel;
    public Image HighScoreBlackMaskOverlay;
    public RectTransform CharacterImageTopLeft;
    public RectTransform CharacterImageTopRight;
    public RectTransform CharacterImageBottomLeft;
    public RectTransform CharacterImageBottomRight;
    public TMPro.TextMeshProUGUI HighScoreText;
    [Header("Rate Game Panel")]
    public Image RateGameBlackMaskOverlay;
    public Transform RateaGameContentPanel;
    [Header("Tutorial Step CharacterMap")]
    public Image TutorialStepBlackMask;
    public Transform TutorialStepPanel;

    Camera _mainCamera;
    List<Model_Character> _allCharacters = new List<Model_Character>();
    CharacterMath _characterMath;

    void Start(){
        _mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        _allCharacterIcons = GameObject.FindGameObjectsWithTag("CharacterMapIcon").ToList();
        GenerateMapIcons();
        TryShowNewHighScorePanel();
        // Counts saved progression entries against a fixed total of 16.
        CatsumusCollectedText.text = "Catsumus Found: " + Reg.Instance.CharacterProgression.Count + " of 16";

        //try refresh banner ad
        if(Time.time - Reg.Instance.TimeSinceLastBannerAdRefresh > 120f){
            Reg.Instance.TimeSinceLastBannerAdRefresh = Mathf.RoundToInt(Time.time);
            Reg.Instance.RefreshBannerAd();
        }
        this.StartSafeCoroutine(WaitAndTryShowTutorialStep(0.6f));
    }

    /// <summary>
    /// Lets GenerateMapIcons centre the scroll view on the current character only the first time,
    /// so later rebuilds keep the player's scroll position.
    /// </summary>
    bool _canvasHasBeenMovedToCharacter = false;
    List<GameObject> _allCharacterIcons = new List<GameObject>();

    void Update(){
        // Escape is the Android back button, taken once a press.
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)){
            ExitGamePanel.ShowExitPanel();
        }

        // Debug-only keys: R kills all tweens without completing them, wipes saved data and
        // restarts from the logo scene; U unlocks every non-special character except the one with
        // the excluded key, taking each UnlockOrder from the progression count at that moment,
        // then saves.
        if(Debug.isDebugBuild){
            if(Input.GetKeyDown(KeyCode.R)){
                DOTween.KillAll(false);
                Reg.Instance.AppDataReset();
                BootController.SwitchScene("LogoScene");
            }
            if(Input.GetKeyDown(KeyCode.U)){
                var allCurrentChars = DatabaseManager.Instance.GetAllCharacters(false);
                foreach(var c in allCurrentChars.Where(q=>q.CharacterSaveFileKey != new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d"))){
                    Reg.Instance.UnlockCharacter(new Reg.CharacterProgress{CharacterGUID = c.CharacterSaveFileKey, ExperienceGained = 1, UnlockOrder = Reg.Instance.CharacterProgression.Count});
                }
                Reg.Instance.Save();
            }
        }
    }

    /// <summary>
    /// Shows every tagged icon again, locked slots included, undoing the hiding done in
    /// GenerateMapIcons.
    /// </summary>
    public void ResetAllButtons(){
        foreach(var icon in _allCharacterIcons){
            icon.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Hides every tagged icon, then walks saved progress in unlock order and shows the icon whose
    /// ButtonOrderID equals the entry's UnlockOrder, so unlock order decides the map slot: the
    /// third character unlocked (UnlockOrder 2) goes to the button with ButtonOrderID 2.
    /// </summary>
    public void GenerateMapIcons(){
        _allCharacters = DatabaseManager.Instance.GetAllCharacters();

        CurrentCharacterTopBarImage.SetSprite("BallTilemap_Selected_"+Reg.Instance.CurrentCharacter.BallSpriteIndex);
        CharacterExperienceBar.SetExperienceLevel(Reg.Instance.CurrentCharacter, 0);

        _allCharacterIcons = GameObject.FindGameObjectsWithTag("CharacterMapIcon").ToList();

        var allCharacterIconButtons = _allCharacterIcons.Select(icon=>icon.GetComponent<Button_ShowCharacterInfo>()).ToList();

        //reset all
        foreach(var icon in _allCharacterIcons){
            icon.gameObject.SetActive(false);
        }

        foreach(var unlockedCharacter in Reg.Instance.CharacterProgression.OrderBy(q=>q.UnlockOrder)){
            var iconButton = allCharacterIconButtons.FirstOrDefault(q=>q.ButtonOrderID == unlockedCharacter.UnlockOrder);
            var character = _allCharacters.FirstOrDefault(q=>q.CharacterSaveFileKey == unlockedCharacter.CharacterGUID);
            // The second argument is false on the first build and true afterwards, because
            // _isFirstTimeShown is cleared only after this loop ends.
            iconButton.SetButtonIconCharacter(character, !_isFirstTimeShown);
            iconButton.gameObject.SetActive(true);

            if(character.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID){
                if(!_canvasHasBeenMovedToCharacter){
                    _canvasHasBeenMovedToCharacter = true;
                    ScrollRect.CenterOnItem(iconButton.GetComponent<RectTransform>());
                }
            }
        }
        if(_isFirstTimeShown){
            _isFirstTimeShown = false;
        }

        // Starts another self-rescheduling blink loop on each rebuild.
        StartBlinking();
    }

    /// <summary>
    /// Clears the flag before showing the popup, so each new record triggers it once; the score
    /// text is filled now and the popup appears after the delay.
    /// </summary>
    void TryShowNewHighScorePanel(){
        if(Reg.Instance.PlayerSetNewHighScore){
            Reg.Instance.PlayerSetNewHighScore = false;
            // The "#,##0" format adds group separators and drops decimals, e.g. 1234567 becomes
            // 1,234,567 in an English culture.
            HighScoreText.text = Reg.Instance.HighestScore.ToString("#,##0");
            this.StartSafeCoroutine(WaitAndShowHighScore(0.6f));
        }
    }

    /// <summary>
    /// Fades the mask to half opacity over 0.5 s, bounces the content in from zero scale after 0.5
    /// s, then after 1 s slides each corner image 200 units diagonally toward the centre;
    /// SetRelative makes these offsets from the current anchored position.
    /// </summary>
    IEnumerator WaitAndShowHighScore(float wait){
        yield return new WaitForSeconds(wait);
        HighScorePanel.gameObject.SetActive(true);
        HighScoreBlackMaskOverlay.color = new Color(0,0,0,0f);
        HighScoreContentPanel.localScale = Vector3.zero;
        HighScoreBlackMaskOverlay.DOFade(0.5f, 0.5f);
        HighScoreContentPanel.DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.OutBounce).SetDelay(0.5f);
        CharacterImageTopLeft.DOAnchorPos(new Vector2(200,-200), 0.5f).SetRelative().SetEase(Ease.OutBounce).SetDelay(1f);
        CharacterImageTopRight.DOAnchorPos(new Vector2(-200,-200), 0.5f).SetRelative().SetEase(Ease.OutBounce).SetDelay(1f);
        CharacterImageBottomLeft.DOAnchorPos(new Vector2(200,200), 0.5f).SetRelative().SetEase(Ease.OutBounce).SetDelay(1f);
        CharacterImageBottomRight.DOAnchorPos(new Vector2(-200,200), 0.5f).SetRelative().SetEase(Ease.OutBounce).SetDelay(1f);
    }

    /// <summary>
    /// Clears the static reference when the scene object is destroyed so Instance does not point at
    /// a dead component.
    /// </summary>
    protected void OnDestroy(){
        if(_characterMapManager != null){
            _characterMapManager = null;
        }
    }

    /// <summary>
    /// Subscribed to the transition mask's completion in ButtonLoadGameScene, so the game scene
    /// loads only after the closing transition finishes.
    /// </summary>
    public void SwitchSceneOnComplete(){
        BootController.SwitchScene("GameScene");
    }

    public void ShowBottomPanel(){
    }

    public void HideBottomPanel(){
    }

    /// <summary>
    /// Shows the tutorial at most once: the flag is cleared and saved as soon as the panel appears,
    /// before the player closes it.
    /// </summary>
    IEnumerator WaitAndTryShowTutorialStep(float wait){
        yield return new WaitForSeconds(wait);
        if(Reg.Instance.Tutorial_Enabled){
            TutorialStepPanel.gameObject.SetActive(true);
            TutorialStepBlackMask.gameObject.SetActive(true);
            TutorialStepBlackMask.color = new Color(0,0,0,0f);
            TutorialStepPanel.localScale = Vector3.zero;
            TutorialStepBlackMask.DOFade(0.7f, 0.5f);
            TutorialStepPanel.DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.OutBounce).SetDelay(0.5f);
            Reg.Instance.Tutorial_Enabled = false;
            Reg.Instance.Save();
        }
    }

    /// <summary>
    /// Hides the ad and fades all playlists to silence over 2 seconds; the scene switch is
    /// subscribed before the end transition starts so the completion callback is already in place.
    /// </summary>
    public void ButtonLoadGameScene(){
        Reg.Instance.HideBannerAd();
        MasterAudio.FadeAllPlaylistsToVolume(0f, 2);
        CameraTransitionMask.CallOnComplete += SwitchSceneOnComplete;
        CameraTransitionMask.TransitionIconEndScene();
    }

    /// <summary>
    /// Fades the mask out, shrinks the content to 0.1 and deactivates the panel after 0.2 s, and
    /// moves each corner image 300 units outward from where the show animation left it.
    /// </summary>
    public void ButtonHideHighScorePanel(){
        HighScorePanel.gameObject.SetActive(true);
        HighScoreBlackMaskOverlay.DOFade(0, 0.5f);
        HighScoreContentPanel.DOScale(new Vector3(0.1f,0.1f,1), 0.2f).OnComplete(()=>HighScorePanel.gameObject.SetActive(false));
        CharacterImageTopLeft.DOAnchorPos(new Vector2(-300,300), 0.5f).SetRelative().SetEase(Ease.OutBounce);
        CharacterImageTopRight.DOAnchorPos(new Vector2(300,300), 0.5f).SetRelative().SetEase(Ease.OutBounce);
        CharacterImageBottomLeft.DOAnchorPos(new Vector2(-300,-300), 0.5f).SetRelative().SetEase(Ease.OutBounce);
        // When the last corner tween ends, a player with at least three unlocked characters who
        // was never asked is marked as asked, saved, and shown the rate panel; the banner ad the
        // Awake subscription skipped is shown here.
        CharacterImageBottomRight.DOAnchorPos(new Vector2(300,-300), 0.5f).SetRelative().SetEase(Ease.OutBounce).OnComplete(()=>{
            if(!Reg.Instance.PlayerHasBeenAskedToRateGame && Reg.Instance.CharacterProgression.Count >= 3){
                if(!Reg.Instance.PlayerHasBeenAskedToRateGame){
                    Reg.Instance.PlayerHasBeenAskedToRateGame = true;
                    Reg.Instance.Save();
                }
                ButtonOpenRateGamePanel();
            }
            Reg.Instance.ShowBannerAd();
        });
    }

    public void ButtonOpenCurrentScorePanel(){
        HighestScoreText.text = Reg.Instance.HighestScore.ToString("#,##0");

        // The weekly best applies only to the week it was recorded in; any other week number shows
        // 0.
        int weekOfYearNow = UnityHelper.GetWeekOfYear();
        if(weekOfYearNow != Reg.Instance.LastWeekOfYearHighScoreWasRecorded){
            WeeklyHighestScoreText.text = "0";
        }else{
            WeeklyHighestScoreText.text = Reg.Instance.LastWeekOfYearHighScore.ToString("#,##0");
        }

        LastScoreText.text = Reg.Instance.LastRoundScore.ToString("#,##0");

        CurrentScoreBlackMaskOverlay.gameObject.SetActive(true);
        CurrentScoreBlackMaskOverlay.color = new Color(0,0,0,0f);
        CurrentScoreBlackMaskOverlay.DOFade(0.5f, 0.5f);
        CurrentScoreContentPanel.gameObject.SetActive(true);
        CurrentScoreContentPanel.localScale = Vector3.zero;
        CurrentScoreContentPanel.DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.OutBounce);
    }

    public void ButtonCloseCurrentScorePanel(){
        CurrentScoreBlackMaskOverlay.gameObject.SetActive(false);
        CurrentScoreContentPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The mask fades to half opacity over 1 s while the content bounces in from zero scale over
    /// 0.5 s.
    /// </summary>
    public void ButtonOpenRateGamePanel(){
        RateGameBlackMaskOverlay.color = new Color(0,0,0,0f);
        RateGameBlackMaskOverlay.DOFade(0.5f, 1f);
        RateGameBlackMaskOverlay.gameObject.SetActive(true);
        RateaGameContentPanel.localScale = Vector3.zero;
        RateaGameContentPanel.gameObject.SetActive(true);
        RateaGameContentPanel.DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.OutBounce);
    }

    public void ButtonCloseRateGamePanel(){
        RateGameBlackMaskOverlay.gameObject.SetActive(false);
        RateaGameContentPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Either outbound button marks the player as asked and saves, so the rate prompt after the
    /// high-score popup is not offered again.
    /// </summary>
    public void ButtonClickedShareButton(){
        if(!Reg.Instance.PlayerHasBeenAskedToRateGame){
            Reg.Instance.PlayerHasBeenAskedToRateGame = true;
            Reg.Instance.Save();
        }
        Application.OpenURL("https://www.facebook.com/belratia");
    }
    public void ButtonClickedRateButton(){
        if(!Reg.Instance.PlayerHasBeenAskedToRateGame){
            Reg.Instance.PlayerHasBeenAskedToRateGame = true;
            Reg.Instance.Save();
        }
        Application.OpenURL("market://details?id=com.lorvarel.Catsumus");
    }
    public void ButtonCloseTutorial(){
        TutorialStepPanel.gameObject.SetActive(false);
        TutorialStepBlackMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// The first blink comes 1 to 2.5 seconds after the call.
    /// </summary>
    public void StartBlinking(){
        this.StartSafeCoroutine(WaitAndBlink(UnityEngine.Random.Range(1f,2.5f)));
    }
    /// <summary>
    /// Instance ID of the icon that blinked last, skipped by the next pick when more than one
    /// character is unlocked; -1 means none yet.
    /// </summary>
    int _lastCharacterToBlink = -1;
    /// <summary>
    /// Blinks one active icon, then schedules itself again, so the loop runs for as long as this
    /// component lives.
    /// </summary>
    IEnumerator WaitAndBlink(float wait){
        yield return new WaitForSeconds(wait);
        if(Reg.Instance.CharacterProgression.Count > 1)
        {
            // With two or more unlocked, picks at random among visible icons other than the
            // previous blinker, so the same icon never blinks twice in a row.
            var randomBlinker = UnityHelper.GetRandomItemFromList(_allCharacterIcons.Where(q=>q.activeInHierarchy && q.GetInstanceID() != _lastCharacterToBlink).ToList());
            randomBlinker.GetComponent<Button_ShowCharacterInfo>().TryBlinkSprite();
            _lastCharacterToBlink = randomBlinker.GetInstanceID();
        }else{
            var randomBlinker = _allCharacterIcons.FirstOrDefault(q=>q.activeInHierarchy);
            if(randomBlinker != null)
            {
                randomBlinker.GetComponent<Button_ShowCharacterInfo>().TryBlinkSprite();    
            }
        }

        // Delays shrink as characters unlock: with 2 unlocked, min 1.5 and max 3.5; with 10, 0.3
        // clamps to 0.6 and 0.7 clamps to 1.2; with none, float division gives infinity, clamped
        // to 3 and 7.
        float delayMin = Mathf.Clamp(3f / Reg.Instance.CharacterProgression.Count, 0.6f, 3);
        float delayMax = Mathf.Clamp(7f / Reg.Instance.CharacterProgression.Count, 1.2f, 7);

        // With more than seven unlocked, a successful RollRandomChance(30) chains another blink
        // 0.05 s later, producing bursts of several icons.
        if(UnityHelper.RollRandomChance(30) && Reg.Instance.CharacterProgression.Count > 7){
            //blink multiple
            this.StartSafeCoroutine(WaitAndBlink(0.05f));
        }else{
            this.StartSafeCoroutine(WaitAndBlink(UnityEngine.Random.Range(delayMin,delayMax)));    
        }
        
    }
    /// <summary>
    /// True until the first GenerateMapIcons call finishes.
    /// </summary>
    bool _isFirstTimeShown = true;
}
