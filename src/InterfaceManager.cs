using Edelweiss.Coroutine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;
using TMPro;

public class InterfaceManager : MonoBehaviour
{
	#region ATTRIBUTES

	#region PRIVATE ATTRIBUTES

	private static InterfaceManager _interfaceManager = null;

	public static InterfaceManager Instance
	{
		get { return _interfaceManager; }
	}

	#endregion


	#region INSPECTOR SET ATTRIBUTES

	#region PREFAB CANVAS ITEMS
	[Header("Canvas Prefabs")]
	public Transform							CharacterExperienceListingPrefab;
	#endregion

	#region PANEL TRANSFORMS
	[Header("Parent Panels")]
	public Transform							CurrentScorePanel;
	public Transform							CurrentTimePanel;
	public Transform							GameOverPanel;
	public Transform							CurrentComboPanel;
	public Transform							OvertimeFillBarPanel;
	public Transform							ComboResultPanel;
	public Transform							ComboEndWarningPanel;
	public Transform							CurrentCharacterPanel;
	public Transform							CharacterUnlockPanel;
	public Transform							IntroReadyGoPanel;
	#endregion
	#region ONE OFF FIELD TRANSFORMS
	[Header("One Off Transforms")]
	public TextMeshProUGUI						LevelAbilityBonusText;
	public SpriteRenderer						GameContainerBlackMaskOverlay;
	public CameraTransitionMask					CameraTransitionMask;
	public Transform							TimeRunningOutWarningBars;
	public Panel_Options						OptionsPanel;
	#endregion

	#region CURRENT SCORE PANEL FIELDS
	[Header("Current Score Panel")]
	public TextMeshProUGUI						CurrentScoreText;					// TextMesh counter in the interface which represents the users game score
	public TextMeshProUGUI						CurrentScoreGrayBackgroundText;		// This has a gray background and will be show when the score is high contrast each ball group ball group destroyed is rendered
	#endregion

	#region CURRENT TIME PANEL
	[Header("Current Combo Panel")]
	public TextMeshProUGUI						CurrentComboNumberText;
	#endregion

	#region CURRENT TIME PANEL
	[Header("Current Time Panel")]
	public TextMeshProUGUI						CurrentTimeText;					// TextMesh counter in the interface which represents the users game time
	public TextMeshProUGUI						ExtraTimeBonusAlert;
	public Transform							ForzenTimeOverlay;
	private SafeCoroutine						_currentTimeSafeCoroutine;			// The actual coroutine responsible for managing the screens time and looping
	private Sequence							_addingExtraTimeSequence;
	private Vector2								_originalExtraTimePosition;
	#endregion

	#region COMBO RESULT PANEL
	[Header("Combo Result Panel")]
	public TextMeshProUGUI						ComboResultTextTitle;
	public TextMeshProUGUI						ComboResultTextValue;
	#endregion

	#region CURRENT CHARACTER PANEL
	[Header("Current Character Panel")]
	public Image								CurrentCharacterContainerIcon;
	#endregion

	#region GAME OVER - TIME UP PANEL
	[Header("Game Over - Time Up Panel")]
	public Transform							GameOverTimeUpPanel;				// The background for the gameOver panel.
	public Transform							GameOverTimePanelText;				// Container for the times' up text in gameover panel.
	public Image								GameOverBlackMask;
	#endregion

	#region GAME OVER - OVERTIME PANEL
	[Header("Game Over - Overtime Panel")]
	public Transform							OvertimePanel;						// The background for the gameOver panel.
	public TextMeshProUGUI						OvertimeTitleText;					// Container for the times' up text in gameover panel.
	public TextMeshProUGUI						OvertimeSubtitleText;				// Overtime text that refers to sweeping up all the balls on the board
	public Image								OvertimeBlackMask;
	#endregion

	#region GAME OVER - PRE UNLOCK PANEL
	[Header("Game Over - Pre Unlock Panel")]
	public Transform							PreUnlockPanel;							// The background for the character unlock panel pre-unlock.		
	public TextMeshProUGUI						PreUnlockRewardQuality;					// The amount of quality points being rewarded.
	public Transform							PreUnlockGiftBoxImage;					// The finale image of the reward gift box.
	public Transform							PreUnlockCloseButton;					// Close button for the reward screen.
	private SafeCoroutine						_waitAndMovePointCountingTrail;			// Coroutine responsible for spawning random points trails in pre-unlock panel.
	private bool								_rewardIsBonusExperience;				// A random roll is made each game over and determins if the reward is bonus experience or a new character.
	#endregion

	#region GAME OVER - POST UNLOCK CHARACTER
	[Header("Game Over - Post Unlock Character")]
	public Transform							PostUnlockCharacterPanel;				// The panel for the unlocked the new character sequence, hidden by default, 
	public Image								PostUnlockCharacterImage;				// The image placeholder for the new character.
	public Transform[]							PostUnlockCharacterRarity;				// The rarity of the character just unlocked.
	public TextMeshProUGUI						PostUnlockCharacterName;				// The name of the character just unlocked.
	public TextMeshProUGUI						PostUnlockCharacterDescription;			// The description of the character ability.
	#endregion

	#region GAME OVER - POST UNLOCK EXPERIENCE
	[Header("Game Over - Post Unlock Experience")]
	public Transform							PostUnlockExperiencePanel;				// The panel for the earned experience bonus, hidden by default,
	public Image								PostUnlockExperienceCharacterImage;		// The image of the character that the experience is attached to.
	public TextMeshProUGUI						PostUnlockExperienceAmount;				// The amount of experience earned for unlocking the player's character
	private int									_experienceAddedToMainCharacter;		// Once set equals how much the main character earned this round.
	#endregion

	#region GAME OVER - EXPERIENCE PANEL
	[Header("Game Over - Experience Panel")]
	public Transform							CharacterExperiencePanel;				// The panel showing all characters earned with experience from the last round.
	public Transform							CharacterExperienceListingsFolder;		// The folder that is generated with the CharacterExperiencePanel is shown.
	#endregion

	#region FEVER MODE PANEL
	[Header("Fever Mode Panel")]
	public Transform							FeverModePanel;							// The visual notification indicating the cat has fever mode.
	public Image								FeverModeCharacterImage;				// The image of the character that has generated the fever mode panel.
	public Transform							FeverModeEffectStart;					// The title text of the fever mode animation sequence.
	public Transform							ContainerMiddleNormal;					// The normal container for the middle section of the app (Time, Combo, Score etc).
	public Transform							ContainerMiddleFever;					// The normal container for the middle section of the app (Time, Combo, Score etc).
	#endregion

	#region INTRO READY GO PANEL
	[Header("Intro Ready Go Panel")]
	public TextMeshProUGUI						IntroReadyGo_ReadyText;					// Countdown animation before the game begins for a player
	public TextMeshProUGUI						IntroReadyGo_GoText;					// Countdown animation before the game begins for a player
	#endregion

	#endregion


	#region PRIVATE STRUCTURE ATTRIBUTES
	// COROUTINES
	private Sequence						_runOvertimeSequence;				// The coroutine responsible for handling the play field during overtime
	private SafeCoroutine					_waitAndCheckIfOvertime;			// The coroutine that checks whether the overtime combo is still running

	private Camera							_mainCamera;
	private Camera							_uiCamera;
	private CharacterMath					_characterMath;						// Abstraction class that is responsible for comparing and creating a list of characters around the character map.
	#endregion

	#endregion

	#region PRIVATE MODIFIERS

	#endregion

	#region LISTENERS

	/// <summary>
	/// Called when [destroy].
	/// </summary>
	protected void OnDestroy()
	{
		// This clears the static reference on any destroy, even when another instance has already
		// taken Instance over.
		if (_interfaceManager != null)
			_interfaceManager = null;
	}
	#endregion


	#region METHODS

	#region UNITY

	#region SINGLETON OVERRIDES
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
		// A second instance only logs an error and then replaces the first as Instance. The first
		// one's message listeners stay registered.
		if (_interfaceManager != null) 
		{
			Debug.LogError(name + ": error: already initialized", this);
		}

		_interfaceManager = this;

		Messenger.AddListener<BallLineDestroyedMessage>(Constants.Messages.Balls_Line_Destroyed_Started.ToString(), (GamePointsUpdated));
		Messenger.AddListener<GenericMessage>(Constants.Messages.Balls_Combo_Started.ToString(), (BallComboStarted));
		Messenger.AddListener<GenericMessage>(Constants.Messages.Balls_Combo_Updated.ToString(), (BallComboUpdate));
		Messenger.AddListener<GenericMessage>(Constants.Messages.LevelAbility_TimeAdded.ToString(), (LevelAbilityTimeAdded));
		Messenger.AddListener<GenericMessage>(Constants.Messages.CharacterAbility_OnFinish.ToString(), (DisableFeverModePanel));
		Messenger.AddListener<GenericMessage>(Constants.Messages.LevelAbility_TimeFrozen_OnStart.ToString(), (TimeFrozenOnStart));
		Messenger.AddListener<GenericMessage>(Constants.Messages.LevelAbility_TimeFrozen_OnFinish.ToString(), (TimeFrozenOnFinish));
		Messenger.AddListener<GenericMessage>(Constants.Messages.Level_GameTime_Added.ToString(), (LevelGameTimeAdded));

		_mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		_uiCamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
		_characterMath = new CharacterMath();

		// The starting anchored position is stored so every time-bonus alert can reset to it after
		// its upward drift.
		_originalExtraTimePosition = ExtraTimeBonusAlert.GetComponent<RectTransform>().anchoredPosition;
	}


	#endregion

	#endregion


	#region START UP

	/// <summary>
	/// Start is called on the frame when a script is enabled just before
	/// any of the Update methods is called the first time.
	/// </summary>
	private void Start()
	{
		// Disables the panels
		CurrentComboPanel.gameObject.SetActive(false);
		ComboResultPanel.gameObject.SetActive(false);
		GameOverPanel.gameObject.SetActive(false);

		_currentTimeSafeCoroutine = this.StartSafeCoroutine(WaitAndReduceTimer());

		SetCurrentCharacter();
	}

	private void SetCurrentCharacter()
	{
		Model_Character character = DatabaseManager.Instance.GetAllCharacters(false, false).FirstOrDefault(q => q.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID);

		if (character != null)
		{
			CurrentCharacterContainerIcon.SetSprite("BallTilemap_Selected_" + character.BallSpriteIndex);
		}
	}

	#endregion


	#region UPDATES

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void Update () 
	{
		// Escape here is the Android back button, taken once a press.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OptionsPanel.ShowOptionsPanel();
			}
		}

		if (Debug.isDebugBuild)
		{

			if (Input.GetKeyDown(KeyCode.R))
			{
                // Reset data
                Reg.Instance.AppDataReset();
			}

            if (Input.GetKeyDown(KeyCode.U))
			{
                var charsList = DatabaseManager.Instance.GetAllCharacters(true, false);
                // The current character is left out so that its existing progress is not
                // overwritten by the debug unlock.
                charsList.RemoveAll(q => q.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID);

                int i = 1;
                foreach (var character in charsList)
                {
                    Reg.Instance.UnlockCharacter(new Reg.CharacterProgress
                    {
                        CharacterGUID = character.CharacterSaveFileKey,
                        UnlockOrder = i,
                        ExperienceGained = 20
                    });
                    i++;
                }
                Reg.Instance.Save();
			}
		}
	}
	#endregion


	#region TOGGLES

	public void ToggleGamePaused(bool isPaused)
	{
		if (isPaused)
		{
			Reg.Instance.GameRunning = false;
			// Pausing stops every DOTween tween, including UI animations. Resuming plays back
			// every paused tween, including any that were paused for other reasons.
			DOTween.PauseAll();

            Messenger.Broadcast<GenericMessage>(Constants.Messages.Global_GamePaused.ToString(), new GenericMessage());
		}

		if (!isPaused)					// If the user is playing the game
		{			
            Reg.Instance.GameRunning = true;

            List<Tween> pausedTweens = DOTween.PausedTweens();

			if (pausedTweens != null)
			{
                foreach (Tween tween in pausedTweens)
                {
                    tween.Play();
                }
			}

            Messenger.Broadcast<GenericMessage>(Constants.Messages.Global_GameResumed.ToString(), new GenericMessage());
		}
	}


	#endregion


	#region BALL METHODS

	/// <summary>
	/// Called when [game points updated].
	/// </summary>
	/// <param name="message">The message.</param>
	private void GamePointsUpdated(BallLineDestroyedMessage message)
	{
		GameObject ballPoints = ObjectPooler.Instance.GetPooledObject("TextBallPoints");
		GameObject textBallExplodeCount = ObjectPooler.Instance.GetPooledObject("TextBallExplodeCount");

        ballPoints.gameObject.SetActive(true);
        textBallExplodeCount.gameObject.SetActive(true);

        GameObject effectBallBackground = ObjectPooler.Instance.GetPooledObject("Effect_Ball_Destroyed_Background");
		effectBallBackground.transform.position = new Vector3(message.LastBallDestroyedPosition.x, message.LastBallDestroyedPosition.y - 0.2f);
        effectBallBackground.gameObject.SetActive(true);

		// IncrementGamePoints updates CurrentScore, so the score texts below must be set after
		// this call.
		int pointsEarned = GameManager.Instance.IncrementGamePoints(message.NumberBallsDestroyed, true, message.WasSimulatedTouchEvent);

		TextMeshPro ballPointsTextMesh = ballPoints.GetComponent<TextMeshPro>();
		TextMeshPro pointsDescription = ballPoints.transform.FindChild("TextBallPointsDescription").GetComponent<TextMeshPro>();
        TextMeshPro textExplodedCount = textBallExplodeCount.GetComponent<TextMeshPro>();
        ballPointsTextMesh.text = pointsEarned.ToString("#,##0");
		pointsDescription.text = _characterMath.GetPointsText(pointsEarned);
        textExplodedCount.text = message.NumberBallsDestroyed.ToString();

		CurrentScoreText.text = Reg.Instance.CurrentScore.ToString("#,##0");
		CurrentScoreGrayBackgroundText.text = Reg.Instance.CurrentScore.ToString("#,##0");

		ballPoints.transform.position = new Vector3(message.LastBallDestroyedPosition.x, message.LastBallDestroyedPosition.y + 0.1f);
        textBallExplodeCount.transform.position = new Vector3(message.LastBallDestroyedPosition.x, message.LastBallDestroyedPosition.y + 0.1f);

        ballPointsTextMesh.fontSize = 0.35f;
		pointsDescription.fontSize = 0.4f;
        textExplodedCount.fontSize = 0.4f;
        textExplodedCount.color = new Color(1f, 1f, 1f, 1f);

		Vector2 combinePoints =	UnityHelper.GetWorldPositionFromCanvas(_uiCamera, _mainCamera, CurrentScoreText.transform);

		Sequence sequenceBallExplodeCount = DOTween.Sequence();
        sequenceBallExplodeCount.AppendInterval(0.4f);
        sequenceBallExplodeCount.Append(textExplodedCount.DOFontSize(0.8f, 0.3f));
        sequenceBallExplodeCount.AppendInterval(0.7f);
        sequenceBallExplodeCount.Append(textExplodedCount.DOFade(0f, 0.1f));
        sequenceBallExplodeCount.Join(textExplodedCount.DOFontSize(0.3f, 0.1f));     
        sequenceBallExplodeCount.AppendCallback(() =>
        {
            textBallExplodeCount.gameObject.SetActive(false);
        });

        sequenceBallExplodeCount.SetEase(Ease.OutQuart);
        sequenceBallExplodeCount.Play();

        // This sequence runs the animation of the +300 popping, moving towards the total score, and merging into the total score text, it also kicks off the addPointsToTotalScore sequence at the appropriate time
        Sequence sequenceBallPoints = DOTween.Sequence();
        
        sequenceBallPoints.Append( ballPointsTextMesh.transform.DOMoveY(0.35f, 0.2f).SetRelative());
		sequenceBallPoints.AppendInterval(0.5f);
		sequenceBallPoints.Append(ballPointsTextMesh.transform.DOMove(new Vector3(combinePoints.x, combinePoints.y - 0.5f), 0.6f));
		sequenceBallPoints.Join(ballPointsTextMesh.DOFontSize(0.1f, 0.5f));
		sequenceBallPoints.Join(pointsDescription.DOFontSize(0.1f, 0.5f));
        sequenceBallPoints.AppendCallback(() =>
        {
            ballPoints.gameObject.SetActive(false);
        });

		// The pitch rises with the size of the line. For example, 25 balls gives 25 / 50 = 0.5, so
		// the pitch is 1 + 0.5 − 0.06 = 1.44.
		float bonusBallPitch = ((float)message.NumberBallsDestroyed / 50);
		MasterAudio.PlaySound("ball_explode_points", 1f, (float)(1 + bonusBallPitch - 0.06), 0f, null, false, false);
		sequenceBallPoints.Play();

		// The NumberBallsDestroyed is a safe method to determine the same Balls.Count() at a later time when the coroutine is about to finish off the animations.
		GameManager.Instance.CreateNewBallWave();
	}

	#endregion

    #region GAME OVER

    private IEnumerator WaitAndDisplayGameOver(float wait)
	{
		yield return new WaitForSeconds(wait);

		if (ComboResultPanel.gameObject.activeInHierarchy == true)
		{
			// A combo result is still on screen, so this polls again every 0.1 seconds until that
			// panel hides itself and only then runs the game over.
			this.StartSafeCoroutine(WaitAndDisplayGameOver(0.1f));
		}
		else
		{
			Sequence waitAndRunGameOver = DOTween.Sequence();

			// A line the player is still drawing is released first, which lets its balls score
			// before the results are worked out, and the half-second interval gives that release
			// time to land.
			if (Reg.Instance.CurrentBallsInLine.Count > 0)
			{
				waitAndRunGameOver.AppendCallback(() =>
				{
					Reg.Instance.GameRunning = false;
					Vector3 position = Reg.Instance.CurrentBallsInLine.Last().transform.position;
					GameManager.Instance.SimulateFingerReleased(position);
				});

				waitAndRunGameOver.AppendInterval(0.5f);
			}
			
			waitAndRunGameOver.AppendCallback(() =>
			{
				RunGameOver();
			});
		}
	}

	private void RunGameOver()
	{
		if (GameOverPanel.gameObject.activeInHierarchy)
		{
			return;			// Already showing, ignore
		}

		Messenger.Broadcast<GenericMessage>(Constants.Messages.Global_GameEnded.ToString(), new GenericMessage());

		MasterAudio.FadeAllPlaylistsToVolume(0f, 1f);
		MasterAudio.PlaySound("ui_gameOver");
		MasterAudio.StopAllOfSound("ui_timeRunningOut");

		TimeRunningOutWarningBars.gameObject.SetActive(false);
		CurrentTimeText.text = "0";

		// This is a BIG object being cleared at once and may cause some garbage collection, enough to cause the startup animation of the game over screen to be jittery
		Reg.Instance.CurrentBallsInLine.Clear();

		// Done to be safe
		GameManager.Instance.ForceClearDrawingLine();

		// Important to note, the players game score is updated at the very END of the sequences to determine the end result of the players score slowly getting deducted
		if (Reg.Instance.ForceFinalScore > 0 && Debug.isDebugBuild)
		{
			Reg.Instance.CurrentScore = Reg.Instance.ForceFinalScore;
		}

		OvertimePanel.gameObject.SetActive(false);
		GameOverPanel.gameObject.SetActive(true);
		PreUnlockPanel.gameObject.SetActive(true);

		Reg.Instance.GameRunning = false;
		Reg.Instance.GameCutscene = false;

		List<Model_Character> allCharacters = DatabaseManager.Instance.GetAllCharacters(true, false);
		List<Model_Rarity> allRarities = DatabaseManager.Instance.GetAllRarities();
		Model_Character mainCharacter = allCharacters.FirstOrDefault(q => q.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID);

		// Grant experience for score earned
		int totalExperienceGained = 0;

		// Unlock the new proposed character
		int rarityUnlockType = _characterMath.RollItemUnlockChances();
		Model_Character newCharacter = null;

		// When the progression holds only one entry, the roll is limited to locked characters so
		// the first reward is always a new character. Later rolls can land on a character that is
		// already unlocked, and that roll turns into bonus experience. If the rarity has no
		// matching characters, this can yield nothing.
		if (Reg.Instance.CharacterProgression.Count == 1)
		{
			// If we are still on the main character, they should always unlock a new character
			newCharacter = UnityHelper.GetRandomItemFromList(DatabaseManager.Instance.GetAllCharacters(true, false).Where(q => q.Rarity == rarityUnlockType && q.IsUnlocked == false).ToList());
		}
		else
		{
			newCharacter = UnityHelper.GetRandomItemFromList(DatabaseManager.Instance.GetAllCharacters(true, false).Where(q => q.Rarity == rarityUnlockType).ToList());
		}

		// If character is already unlocked that means they get bonus experience based on level
		if (newCharacter.IsUnlocked == true)
		{
			totalExperienceGained += _characterMath.GetBonusExperienceFromLevel(newCharacter.ExperienceGained);
			// This flag is set but never cleared in this class, so it stays true for the rest of
			// the manager's life.
			_rewardIsBonusExperience = true;
		}

		// The level ability's score bonus counts, though LevelAbilityScoreAdded adds it further down.
		totalExperienceGained += _characterMath.GetExperienceFromGameScore(Reg.Instance.CurrentScore + _characterMath.GetGameScoreWithLevelAbility());

		if (_rewardIsBonusExperience)
		{
			PostUnlockExperienceAmount.text = totalExperienceGained.ToString();
			PostUnlockExperienceCharacterImage.SetSprite("BallTilemap_" + mainCharacter.BallSpriteIndex);
		}
		else
		{
			// The rarity's TypeID is used directly as an index into PostUnlockCharacterRarity, so
			// the array has to be ordered and sized by TypeID.
			PostUnlockCharacterRarity[allRarities.FirstOrDefault(q => q.TypeID == rarityUnlockType).TypeID].gameObject.SetActive(true);
			PostUnlockCharacterImage.SetSprite("BallTilemap_Selected_" + newCharacter.BallSpriteIndex);
			PostUnlockCharacterName.text = newCharacter.Name;
			PostUnlockCharacterDescription.text = _characterMath.GetAbilityDescriptionFromLevel(newCharacter);
		}


		// This mask is initally enabled and set to 0 in the inspector since it's rendered on top of everything... However if we disable it, then the startgame touch event will be passed
		GameOverBlackMask.color = new Color(0f, 0f, 0f, 0f);
		GameOverBlackMask.gameObject.SetActive(true);

		Sequence gameOverSequence = DOTween.Sequence();

		// Tween in, black mask and Overtime text with scale
		gameOverSequence.Append(GameOverBlackMask.DOFade(0.5f, 0.5f));
		gameOverSequence.Join(GameOverTimePanelText.DOMoveY(0, 0.5f));
		gameOverSequence.AppendInterval(2f);

		// Hide the TimesUp Panel
		gameOverSequence.AppendCallback(() =>
		{
			GameOverTimeUpPanel.gameObject.SetActive(false);
		});

		// If the main character (cat) has a level increase associated with scoring, add it in.
		bool addDelayForProgress = false;
		// A level bonus type of 0 means the character's ability adds score at game over. That adds
		// its own animation to the sequence, so the score countdown below waits longer.
		if (Reg.Instance.CurrentCharacter.LevelBonusType == 0)
		{
			LevelAbilityScoreAdded(gameOverSequence);

            addDelayForProgress = true;
		}

		// Enable the unlocking sequence (moving gift box card to middle of screen)
		gameOverSequence.AppendCallback(() =>
		{
			CharacterUnlockPanel.gameObject.SetActive(true);
		});

		gameOverSequence.AppendInterval(0.5f);

		// Start the loop of the experience reward counting
		gameOverSequence.AppendCallback(() =>
		{
			MasterAudio.PlaySound("ui_characterunlock_experienceCount_middle");
		});

		gameOverSequence.AppendInterval(0.5f);

		int unlockBoost = _characterMath.GetUnlockBoostIntFromScore(Reg.Instance.CurrentScore);
		float orgBoostFontSize = PreUnlockRewardQuality.fontSize;
		float giftBoxScale = PreUnlockGiftBoxImage.localScale.x;

		// Each boost step grows both the text and the gift box a little more than the last. For
		// example, on step i = 2 the font grows to the original size + 0.8, then settles back to +
		// 0.4.
		for (int i = 0; i < unlockBoost; i++)
		{
			int boostStep = i;

			gameOverSequence.AppendCallback(() =>
			{
				PreUnlockRewardQuality.text = _characterMath.GetUnlockBoostTextFromInt(boostStep + 1);
			});

			gameOverSequence.Append(PreUnlockRewardQuality.DOFontSize(orgBoostFontSize + (0.4f * i), 0.4f));
			gameOverSequence.Join(PreUnlockGiftBoxImage.transform.DOScale(new Vector3(giftBoxScale + (0.2f * i), giftBoxScale + (0.2f * i)), 0.4f));

			gameOverSequence.Append(PreUnlockRewardQuality.DOFontSize(orgBoostFontSize + (0.2f * i), 0.4f));
			gameOverSequence.Join(PreUnlockGiftBoxImage.transform.DOScale(new Vector3(giftBoxScale + (0.1f * i), giftBoxScale + (0.1f * i)), 0.4f));

			gameOverSequence.AppendInterval(0.2f);
		}

		gameOverSequence.AppendCallback(() =>
		{
			PreUnlockCloseButton.gameObject.SetActive(true);
		});

		gameOverSequence.Play();


		// The displayed score counts down to zero over unlockBoost × 0.8 seconds. The delay before
		// it starts is 3 seconds, or 5.5 seconds when the level-bonus animation plays, so the
		// count lines up with the gift box animation.
		float newReducedScore = Reg.Instance.CurrentScore;
		float counterDuration = 2.5f;

		if (addDelayForProgress == true)
		{
			counterDuration = 5;
		}

		counterDuration += 0.5f;

		// Slowly count down the users score to initalize progression
		DOTween.To(()					=>	newReducedScore, x					=> newReducedScore = x, 0, ((unlockBoost * 0.8f)))
		.SetDelay(counterDuration)
		.OnUpdate(() =>
		{
			ReduceScoreAndCreateParticle(Mathf.RoundToInt(newReducedScore));
		})
		.OnComplete(() =>
			{
				CurrentScoreText.gameObject.SetActive(false);
				CurrentScoreGrayBackgroundText.gameObject.SetActive(true);
				CurrentScoreGrayBackgroundText.GetComponent<TextMeshProUGUI>().DOFade(1f, 0.5f);
				
				MasterAudio.PlaySound("ui_characterunlock_experienceCount_end");
				MasterAudio.StopAllOfSound("ui_characterunlock_experienceCount_middle");
			});


		// Add total points to main character
		mainCharacter.ExperienceGained += totalExperienceGained;
		_experienceAddedToMainCharacter = totalExperienceGained;

		// We will loop through the characters the player unlocked this round and add 10% experience yield to them
		foreach (Model_Character character in allCharacters)
		{
			if (Reg.Instance.UniqueBallTypesInLevel.Contains(character.BallTypeID) && character.CharacterSaveFileKey != Reg.Instance.CurrentCharacterID)
			{
				// Other characters whose ball type appeared in this level earn a tenth of the main
				// character's experience, using integer division. For example, 95 gives 9.
				character.ExperienceGained += (_experienceAddedToMainCharacter / 10);
				Reg.Instance.UpdateCharacterProgress(character);
			}
		}

		// Unlock new character
		if (newCharacter.IsUnlocked == false)
		{
			// The unlock order uses the progression count taken before this unlock, so with 3
			// characters already unlocked the new one gets order 3.
			Reg.Instance.UnlockCharacter(new Reg.CharacterProgress
			{
				CharacterGUID = newCharacter.CharacterSaveFileKey,
				ExperienceGained = 1,
				UnlockOrder = Reg.Instance.CharacterProgression.Count
			});
		}

		// Save player character progress
		Reg.Instance.UpdateCharacterProgress(mainCharacter);

		// If player score is higher than previous high score, add it in, and save high score
		if (Reg.Instance.CurrentScore > Reg.Instance.HighestScore)
		{
			Reg.Instance.HighestScore = Reg.Instance.CurrentScore;
			Reg.Instance.PlayerSetNewHighScore = true;

			if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
			{
				GooglePlayManager.Instance.SubmitScore("leaderboard_catsumus_high_scores", Reg.Instance.CurrentScore);
			}
		}

		// The weekly best resets to this round's score on the first game of a new week number;
		// later games in the same week only raise it. Only the week of the year is compared, so
		// the same week number in a different year counts as the same week.
		int currentWeek = UnityHelper.GetWeekOfYear();
		if (currentWeek != Reg.Instance.LastWeekOfYearHighScoreWasRecorded)
		{
			Reg.Instance.LastWeekOfYearHighScoreWasRecorded = currentWeek;
			Reg.Instance.LastWeekOfYearHighScore = Reg.Instance.CurrentScore;
		}
		else if (currentWeek == Reg.Instance.LastWeekOfYearHighScoreWasRecorded)
		{
			if (Reg.Instance.CurrentScore > Reg.Instance.LastWeekOfYearHighScore)
			{
				Reg.Instance.LastWeekOfYearHighScore = Reg.Instance.CurrentScore;
			}
		}

		// Save round score for feedback player is high performer
		Reg.Instance.LastRoundScore = Reg.Instance.CurrentScore;
	}

	#endregion

	#region CHARACTER UNLOCK PANEL BUTTONS

	public void ButtonPreUnlockClicked()
	{
		// This needs to be performed early on in case an add comes into play
		Reg.Instance.Save();

		PreUnlockPanel.gameObject.SetActive(false);

		if (_rewardIsBonusExperience)
		{
			PostUnlockExperiencePanel.gameObject.SetActive(true);
		}
		else
		{
			PostUnlockCharacterPanel.gameObject.SetActive(true);
		}

		MasterAudio.PlaySound("ui_characterunlock_revealGift");
	}

	public void ButtonPostUnlockClicked()
	{
		PostUnlockExperiencePanel.gameObject.SetActive(false);
		PostUnlockCharacterPanel.gameObject.SetActive(false);
		CharacterUnlockPanel.gameObject.SetActive(false);

		CharacterExperiencePanel.gameObject.SetActive(true);

		List<Model_Character> allCharacters = DatabaseManager.Instance.GetAllCharacters(true, false);

		foreach (Model_Character character in allCharacters)
		{
			if (Reg.Instance.UniqueBallTypesInLevel.Contains(character.BallTypeID) == true)
			{
				Transform listingTransform = Instantiate(CharacterExperienceListingPrefab, Vector3.zero, Quaternion.identity) as Transform;
				listingTransform.gameObject.SetActive(true);
				listingTransform.parent = CharacterExperienceListingsFolder;
				listingTransform.localScale = new Vector3(1, 1, 1);

				CharacterExperienceListing experienceListing = listingTransform.GetComponent<CharacterExperienceListing>();
				experienceListing.SetCharacterToList(character, _experienceAddedToMainCharacter);
			}
		}
	}

	public void ButtonExperiencePanelCloseClicked()
	{
		
	}

	/// <summary>
	/// Animates the reducing score trailing, isntantiates on clean up
	/// </summary>
	private void ReduceScoreAndCreateParticle(int currentScore)
	{
		CurrentScoreText.text = currentScore.ToString("#,##0");

		// About one update in ten spawns a point trail, based on a chance value of 10, so the
		// trails look like scattered confetti rather than a steady stream.
		if (UnityHelper.RollRandomChance(10))
		{
			GameObject pointTrail = ObjectPooler.Instance.GetPooledObject("Effect_Points_Trail");
			pointTrail.transform.position = CurrentScorePanel.TransformPoint(Vector3.zero);

			// Offset the animation if spawning multiple points, which it will, so it looks like confetti.
			float newX = UnityEngine.Random.Range(pointTrail.transform.position.x - 1f, pointTrail.transform.position.x + 1f);
			pointTrail.transform.position = new Vector3(newX, pointTrail.transform.position.y, pointTrail.transform.position.z);

			pointTrail.gameObject.SetActive(true);

			// All points are multipled passed this trigger mark.
			Vector3 position = PreUnlockGiftBoxImage.transform.TransformPoint(Vector3.zero);
			Vector2 animateToPos = new Vector2(UnityEngine.Random.Range(position.x - 1, position.x + 1), UnityEngine.Random.Range(position.y - 0.3f, position.y + 0.3f));

			Sequence trailSequence = DOTween.Sequence();

			// The relative: true counter the postitions
			trailSequence.Append(pointTrail.transform.DOMove(new Vector2(UnityEngine.Random.Range(-0.7f, 0.7f), -1), 0.6f).SetRelative(true));
			trailSequence.Append(pointTrail.transform.DOMove(animateToPos, 0.5f));

			// Two sequences
			trailSequence.AppendCallback(() =>
			{
				pointTrail.gameObject.SetActive(false);
			});

			trailSequence.AppendCallback(() =>
			{
				MasterAudio.PlaySound("ui_characterunlock_experienceCount_hit");
			});

			trailSequence.Play();
		}

	}

	#endregion

	#region BALL COMBO
	/// <summary>
	/// Balls the combo started.
	/// </summary>
	/// <param name="message">The message.</param>
	private void BallComboStarted(GenericMessage message)
	{
		// If working with the overtime animation, we may have time overlap, make sure we're able to disable it.
		ComboEndWarningPanel.gameObject.SetActive(false);
		CurrentComboPanel.gameObject.SetActive(true);

		CurrentComboNumberText.text = "x" + Reg.Instance.CurrentComboCounter;
		CurrentComboNumberText.transform.localScale = new Vector3(1f, 1f, 1f);
		CurrentComboNumberText.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), 0.5f, 3, 1f);

		GameManager.Instance.PrintDebug("#COMBO# Combo started");

        this.StartSafeCoroutine(WaitAndCountdownComboTimer(0.1f));		// Begin the countdown of the combo timer
    }

	/// <summary>
	/// Balls the combo update.
	/// </summary>
	/// <param name="message">The message.</param>
	private void BallComboUpdate(GenericMessage message)
	{
        CurrentComboNumberText.text = "x" + Reg.Instance.CurrentComboCounter;
        CurrentComboNumberText.transform.localScale = new Vector3(1f, 1f, 1f);
        CurrentComboNumberText.transform.DOKill();
        CurrentComboNumberText.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), 0.5f, 3, 1f);

		// If overtime animation was to begin, this would put it away
		if (ComboEndWarningPanel.gameObject.activeInHierarchy == true)
		{
			ComboEndWarningPanel.gameObject.SetActive(false);
		}

		GameManager.Instance.PrintDebug("#COMBO# Combo updated");
	}

	/// <summary>
	/// Balls the combo ended.
	/// </summary>
	private void BallComboEnded()
	{
		CurrentComboPanel.gameObject.SetActive(false);
		ComboResultPanel.gameObject.SetActive(true);

		// If we've disabled the combo panel before animation could complete for the overtime
		ComboEndWarningPanel.gameObject.SetActive(false);

		// After the combo has ended, get the number, apply it's end points to the score, and reset the combo system
		ComboResultTextValue.text = "x" + Reg.Instance.CurrentComboCounter;
		// The shown combo value is read before this reset. Setting the counter to zero is also
		// what lets the overtime check end the round.
		Reg.Instance.CurrentComboCounter = 0;

		MasterAudio.PlaySound("ui_combo_ended");

		// Pulsate the combo result in and out
		ComboResultTextValue.transform.localScale = new Vector3(1f, 1f, 1f);

		Sequence comboResultTextSequence = DOTween.Sequence();

        comboResultTextSequence.Append(ComboResultTextValue.transform.DOScale(new Vector3(1.6f, 1.6f, 1.6f), 0.4f).SetLoops(2, LoopType.Yoyo));
		comboResultTextSequence.AppendInterval(1.2f);
		comboResultTextSequence.AppendCallback(() =>
		{
			ComboResultPanel.gameObject.SetActive(false);
		});

		GameManager.Instance.PrintDebug("#COMBO# Combo ended");
	}

	#endregion

	#region LEVEL ABIILTY

	private void LevelAbilityTimeAdded(GenericMessage message)
	{
        int bonusTime = message.IntValue;

        // The clock stays frozen as a cutscene while the bonus animates. Whichever path is taken
        // below, either the intro countdown or setting GameRunning, is what starts play.
        Reg.Instance.GameCutscene = true;

		LevelAbilityBonusText.gameObject.SetActive(true);
		LevelAbilityBonusText.transform.localScale = new Vector3(0, 0, 0);
		LevelAbilityBonusText.text = "+" + bonusTime + " EXTRA SECONDS";

		// Animate the speed boost to center screen and then over the timer.
		Sequence levelAbilityBonusSequence = DOTween.Sequence();

		// Scale in
		levelAbilityBonusSequence.Append(LevelAbilityBonusText.transform.DOScale(new Vector3(1, 1, 1), 0.5f));
		levelAbilityBonusSequence.AppendInterval(1f);
		// Power up into the current time container
        levelAbilityBonusSequence.Append(LevelAbilityBonusText.rectTransform.DOMove(new Vector3(CurrentTimePanel.position.x - 1, CurrentTimePanel.position.y, CurrentTimePanel.position.z), 1));
		levelAbilityBonusSequence.Join(LevelAbilityBonusText.transform.DOScale(new Vector3(0, 0), 1f));
		levelAbilityBonusSequence.AppendInterval(0.001f);

		// Add time
		levelAbilityBonusSequence.AppendCallback(() =>
		{
			// The bonus time is added only after the text has flown into the timer, so the number
			// jumps exactly when the animation lands.
			Reg.Instance.CurrentTime += bonusTime;
			CurrentTimeText.text = Reg.Instance.CurrentTime.ToString();
		});
		levelAbilityBonusSequence.AppendInterval(0.001f);

		levelAbilityBonusSequence.AppendCallback(() =>
		{
			LevelAbilityBonusText.gameObject.SetActive(false);
		});

		if (Reg.Instance.LevelIntroEnabled == true)
		{
			levelAbilityBonusSequence.AppendCallback(() =>
			{		
				RunIntroCountdownSequence();
			});
		}
		else
		{
			levelAbilityBonusSequence.AppendCallback(() =>
			{
				Reg.Instance.GameRunning = true;
				Reg.Instance.GameCutscene = false;
			});

			levelAbilityBonusSequence.AppendCallback(() =>
			{
                Messenger.Broadcast<GenericMessage>(Constants.Messages.Global_GameStarted.ToString(), new GenericMessage { BoolValue = true });
			});
		}

		levelAbilityBonusSequence.Play();
	}

    private void LevelAbilityScoreAdded(Sequence gameOverSequence)
    {
        // If the main character (cat) has a level increase associated with scoring, add it in.
        int bonusScore = _characterMath.GetGameScoreWithLevelAbility();

        LevelAbilityBonusText.transform.localScale = new Vector3(0, 0, 0);
        LevelAbilityBonusText.text = "+" + bonusScore.ToString("#,##0") + " EXTRA SCORE";

        // Since this isn't called in the Update() loop, this newBonusScore won't change.
        int newBonusScore = (Reg.Instance.CurrentScore + bonusScore);

        // If the level ability proc'ed, add it to the game score: now, so the high, weekly and
        // last scores and the leaderboard that RunGameOver records next include it.
        Reg.Instance.CurrentScore += bonusScore;

        gameOverSequence.AppendCallback(() =>
        {
            LevelAbilityBonusText.gameObject.SetActive(true);
        });

        // Scale in
        gameOverSequence.Append(LevelAbilityBonusText.transform.DOScale(new Vector3(1, 1, 1), 0.5f));
        gameOverSequence.AppendInterval(1f);
        // Power up into the current score container
        gameOverSequence.Append(LevelAbilityBonusText.rectTransform.DOMove(CurrentScorePanel.position, 1));
        gameOverSequence.Join(LevelAbilityBonusText.transform.DOScale(new Vector3(0.2f, 0.2f), 1f));

        gameOverSequence.AppendCallback(() =>
        {
            LevelAbilityBonusText.gameObject.SetActive(false);
        });

        // Replace the current score with the bonus score
        gameOverSequence.AppendCallback(() =>
        {
            CurrentScoreText.text = newBonusScore.ToString("#,##0");
        });

        gameOverSequence.AppendCallback(() =>
        {
            CurrentScoreGrayBackgroundText.text = newBonusScore.ToString("#,##0");
        });

        gameOverSequence.AppendInterval(0.001f);
    }

	#endregion

	#region CHARACTER FEVER

	public void EnableFeverModePanel()
	{
		FeverModeCharacterImage.SetSprite("BallTilemap_" + Reg.Instance.CurrentCharacter.BallSpriteIndex);

		FeverModePanel.gameObject.SetActive(true);

		ContainerMiddleNormal.gameObject.SetActive(false);
		ContainerMiddleFever.gameObject.SetActive(true);

        GameContainerBlackMaskOverlay.color = new Color(0f, 0f, 0f, 0f);
        GameContainerBlackMaskOverlay.gameObject.SetActive(true);

        Sequence animateFeverModeSequence = DOTween.Sequence();

        animateFeverModeSequence.AppendCallback(() =>
        {
            Reg.Instance.GameCutscene = true;
        });

        animateFeverModeSequence.Append(GameContainerBlackMaskOverlay.DOFade(0.5f, 0.3f));
        animateFeverModeSequence.Join(FeverModePanel.transform.DOMoveX(-5, 0.1f).SetRelative(true).SetEase(Ease.InOutBounce));

		// Base effect anim here
		animateFeverModeSequence.AppendCallback(() =>
        {
			FeverModeEffectStart.gameObject.SetActive(true);
		});

		animateFeverModeSequence.AppendInterval(0.7f);

        animateFeverModeSequence.Append(FeverModePanel.transform.DOMoveX(5, 0.2f).SetRelative(true));

        // The overlay fades out here only when FeverModeLength is above zero. Otherwise it stays
        // up until DisableFeverModePanel or FadeOutFeverModeBlackOverlay clears it.
        if (Reg.Instance.FeverModeLength > 0)
        {
            animateFeverModeSequence.Join(GameContainerBlackMaskOverlay.DOFade(0f, 0.3f));

            // Turn off the sprite when the background of fever mode disappears, we cannot wait to do this since the affected stuff will start happening, at lest the blocked path stuff.
            animateFeverModeSequence.AppendCallback(() =>
            {
                GameContainerBlackMaskOverlay.gameObject.SetActive(false);
            });
        }

        animateFeverModeSequence.AppendCallback(() =>
        {
			FeverModeEffectStart.gameObject.SetActive(false);
		});

        // Perform all the startup actions for individual characters
        animateFeverModeSequence.AppendCallback(() =>
        {
            Messenger.Broadcast<GenericMessage>(Constants.Messages.CharacterAbility_OnIntroCompleted.ToString(), new GenericMessage());
        });


    }

	public void FadeOutFeverModeBlackOverlay()
	{
		Sequence animateFeverModeSequence = DOTween.Sequence();

		animateFeverModeSequence.Join(GameContainerBlackMaskOverlay.DOFade(0f, 0.3f));

		// Turn off the sprite when the background of fever mode disappears, we cannot wait to do this since the affected stuff will start happening, at lest the blocked path stuff.
		animateFeverModeSequence.AppendCallback(() =>
		{
			GameContainerBlackMaskOverlay.gameObject.SetActive(false);
		});
}

	#endregion

	#region OVERTIME 

	private void RunOvertimeIntroAnimation()
	{
		// Quick return, game already over
		if (GameOverPanel.gameObject.activeInHierarchy)
		{
			return;
		}

		MasterAudio.StopAllOfSound("ui_timeRunningOut");
		MasterAudio.PlaySound("ui_ovetime_started");
		MasterAudio.ChangePlaylistByName("OvertimePlaylist", true);

		Reg.Instance.GameInOvertime = true;

		// Overtime always sets the clock to a fixed 30 seconds, whatever time was left before.
		Reg.Instance.CurrentTime = 30f;
		CurrentTimeText.text = "30";
		CurrentTimeText.color = UnityHelper.ConvertHexToColor("FFACACFF");

		// We need to hide the black board so the animation of the title can be seen
		OvertimeBlackMask.gameObject.SetActive(true);
		OvertimeBlackMask.color = new Color(0, 0, 0, 0);
		OvertimeBlackMask.DOFade(0.5f, 0.5f);

		OvertimeTitleText.gameObject.SetActive(true);
		OvertimeSubtitleText.gameObject.SetActive(true);

		Reg.Instance.GameCutscene = true;

		Sequence overtimeSequence = DOTween.Sequence();

		// Tween in, black mask and Overtime text with scale
		overtimeSequence.Append(OvertimeTitleText.transform.DOPunchScale( new Vector3(0.5f, 0.5f, 1f), 0.7f, 2, 1));
		overtimeSequence.AppendInterval(1.5f);

		overtimeSequence.Append(OvertimeTitleText.GetComponent<RectTransform>().DOAnchorPosY(-11, 0.5f));
		overtimeSequence.Join(OvertimeSubtitleText.DOFade(0f, 0.5f));
		overtimeSequence.AppendCallback(() =>
		{
			OvertimeBlackMask.gameObject.SetActive(false);
			OvertimeSubtitleText.gameObject.SetActive(false);

			Reg.Instance.GameCutscene = false;

			// The combo timer is pushed to 4 seconds so the player's combo does not run out while
			// the overtime intro is playing.
			Reg.Instance.CurrentComboTimer = 4;     // We artificially push in 4 seconds just in case the player is really there.
			this.StartSafeCoroutine(WaitAndCheckIfOvertime(0.1f));
			this.StartSafeCoroutine(WaitAndReduceOvertimeTimer());
		});
	}

	#endregion

	#region TIMER

	/// <summary>
	/// Waits the and reduce timer.
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitAndReduceTimer()
	{
		yield return new WaitForSeconds(1f);

		bool timerActive = true;

		if (Reg.Instance.GameRunning == true && Reg.Instance.GameCutscene == false && Reg.Instance.GameClockEnabled == true)
		{
			Reg.Instance.CurrentTime--;
		}

		// Warning sound play once timer reaches seconds
		if (Reg.Instance.CurrentTime <= 5 && Reg.Instance.GameInOvertime == false && Reg.Instance.GameRunning == true)
		{
			// The warning sound starts once, when the bars first appear, rather than on every tick
			// below 5 seconds.
			if (TimeRunningOutWarningBars.gameObject.activeInHierarchy == false)
			{
				TimeRunningOutWarningBars.gameObject.SetActive(true);
				MasterAudio.PlaySound("ui_timeRunningOut");
			}
		}
		else if (TimeRunningOutWarningBars.gameObject.activeInHierarchy == true)
		{
			TimeRunningOutWarningBars.gameObject.SetActive(false);
			MasterAudio.StopAllOfSound("ui_timeRunningOut");
		}


		// When time runs out with a combo still running, the game goes into overtime instead of
		// ending. If a finger is down the intro is deferred so the gesture in progress is not cut
		// off; otherwise the intro runs at once.
		if (Reg.Instance.CurrentTime <= 0 && Reg.Instance.GameInOvertime == false)
		{
			// Time is up, Game Over, or if the player still has an active game, overtime mode.
			if (Reg.Instance.CurrentComboCounter > 0)
			{
				if (Input.GetMouseButton(0) || Input.touchCount > 0)
				{
					// Setting the overtime flag here stops this branch firing again on later ticks
					// while the deferred intro waits for the finger to lift.
					Reg.Instance.GameInOvertime = true;
					this.StartSafeCoroutine(WaitAndTryRunOvertimeIntro(0.1f));
				}
				else
				{
					RunOvertimeIntroAnimation();
				}

				// This loop is not rescheduled once overtime begins; the overtime timer and the
				// overtime check take over the clock from here.
				timerActive = false;
			}
			else
			{
				// GameRunning is cleared before the game over is scheduled, so the next tick
				// cannot schedule it a second time.
				if (Reg.Instance.GameRunning == true)
				{
					Reg.Instance.GameRunning = false;
					this.StartSafeCoroutine(WaitAndDisplayGameOver(0.1f));
				}
			}
		}
		else if (Reg.Instance.GameInOvertime == false)
		{
			// We want to hide the Time Running out bit till we reach that seconds, and remove if player gains time
			// Out of danger
			// Refresh the timer text for whatever afterwards
			CurrentTimeText.text = Mathf.RoundToInt(Reg.Instance.CurrentTime).ToString();
		}

		if (timerActive == true)
		{
			// The timer reschedules itself once per second rather than looping, so returning
			// without this call stops the clock for good.
			_currentTimeSafeCoroutine = this.StartSafeCoroutine(WaitAndReduceTimer());
		}
	}

	/// <summary>
	/// Waits the and reduce timer.
	/// </summary>
	/// <returns></returns>
	private IEnumerator WaitAndReduceOvertimeTimer()
	{
		yield return new WaitForSeconds(1f);

		bool timerActive = true;

		if (Reg.Instance.GameRunning == true && Reg.Instance.GameCutscene == false && Reg.Instance.GameClockEnabled == true && Reg.Instance.GameInOvertime == true)
		{
			Reg.Instance.CurrentTime--;
		}

		// This allows continuos clicking while over passed time
		if (Reg.Instance.CurrentTime <= 0 && Reg.Instance.GameRunning == true)
		{
			// If the player isn't clicking, we don't want to interrupt their overtime combo they still have, wait till they run out of time to count overtime.
			timerActive = false;
			Reg.Instance.GameRunning = false;
			this.StartSafeCoroutine(WaitAndDisplayGameOver(0.1f));
		}

		// Warning sound play once timer reaches seconds
		if (Reg.Instance.CurrentTime <= 5 && Reg.Instance.GameRunning == true)
		{
			if (TimeRunningOutWarningBars.gameObject.activeInHierarchy == false)
			{
				TimeRunningOutWarningBars.gameObject.SetActive(true);
				MasterAudio.PlaySound("ui_timeRunningOut");
			}
		}
		else if (TimeRunningOutWarningBars.gameObject.activeInHierarchy == true)
		{
			TimeRunningOutWarningBars.gameObject.SetActive(false);
			MasterAudio.StopAllOfSound("ui_timeRunningOut");
		}

		CurrentTimeText.text = Mathf.RoundToInt(Reg.Instance.CurrentTime).ToString();

		if (timerActive == true)
		{
			// This assigns to the same handle as the normal timer, so after overtime begins that
			// handle points at the overtime loop.
			_currentTimeSafeCoroutine = this.StartSafeCoroutine(WaitAndReduceOvertimeTimer());
		}
	}

	/// <summary>
	/// Waits the and try run overtime intro.
	/// </summary>
	/// <param name="wait">The wait.</param>
	/// <returns></returns>
	private IEnumerator WaitAndTryRunOvertimeIntro(float wait)
	{
		yield return new WaitForSeconds(wait);

		if (Input.GetMouseButton(0) || Input.touchCount > 0)
		{
			// If we still more time on combo, finsih this out.
			if (Reg.Instance.CurrentComboCounter > 0)
			{
				// The finger is still down and the combo is still live, so this waits another 0.1
				// seconds rather than interrupting the player.
				this.StartSafeCoroutine(WaitAndTryRunOvertimeIntro(0.1f));
			}
			else
			{
				Reg.Instance.GameRunning = false;
				this.StartSafeCoroutine(WaitAndDisplayGameOver(0.1f));
			}
		}
		else
		{
			RunOvertimeIntroAnimation();
		}
	}

	/// <summary>
	/// Waits the and countdowns time till combo timer ends.
	/// </summary>
	/// <param name="wait">The wait.</param>
	/// <returns></returns>
	private IEnumerator WaitAndCountdownComboTimer(float wait)
	{
		yield return new WaitForSeconds(wait);

		if (Reg.Instance.GameRunning == true && Reg.Instance.GameCutscene == false && Reg.Instance.BonusComboFrozen == false)
		{
			Reg.Instance.CurrentComboTimer -= 0.1f;
		}

		GameManager.Instance.PrintDebug("#COMBO# Combo ticking down to: " + Reg.Instance.CurrentComboTimer);

		// Show the combo is about to end until the very end,
		if (Reg.Instance.CurrentComboTimer < 1 && ComboEndWarningPanel.gameObject.activeInHierarchy == false)
		{
			ComboEndWarningPanel.gameObject.SetActive(true);

			// Continue the coroutine
			this.StartSafeCoroutine(WaitAndCountdownComboTimer(0.1f));
		}
		else if (Reg.Instance.CurrentComboTimer <= 0 && ComboEndWarningPanel.gameObject.activeInHierarchy == true)
		{
			BallComboEnded();
		}
		else
		{
			this.StartSafeCoroutine(WaitAndCountdownComboTimer(0.1f));
		}
	}

	/// <summary>
	/// Wait and check combos to see if player is overtime.
	/// </summary>
	/// <param name="wait"></param>
	/// <returns></returns>
	private IEnumerator WaitAndCheckIfOvertime(float wait)
	{
		yield return new WaitForSeconds(wait);

		// During overtime the round lasts as long as the combo counter stays above zero. When the
		// combo ends and the counter is reset, the game-over path runs.
		if (Reg.Instance.CurrentComboCounter > 0 && Reg.Instance.GameInOvertime == true)
		{
			// Still in the combo, keep checking
			_waitAndCheckIfOvertime = this.StartSafeCoroutine(WaitAndCheckIfOvertime(0.1f));
		}
		else
		{
			// Okay, the player is outside of overtime, mark as game over
			if (Reg.Instance.GameRunning == true)
			{
				Reg.Instance.GameRunning = false;
				this.StartSafeCoroutine(WaitAndDisplayGameOver(0.1f));
			}
		}
	}

	#endregion



	/// <summary>
	/// Disables the FeverModePanel. Some level colorations occur here
	/// </summary>
	/// <param name="message">The message.</param>
	private void DisableFeverModePanel(GenericMessage message)
	{
		Reg.Instance.FeverModeActive = false;

		FeverModePanel.gameObject.SetActive(false);

		ContainerMiddleNormal.gameObject.SetActive(true);
		ContainerMiddleFever.gameObject.SetActive(false);

        // If the animation didn't have time to complete, this is just a failsafe so we can get and perform another animation immediately if necessary.
        if (GameContainerBlackMaskOverlay.gameObject.activeInHierarchy == true)
        {
            GameContainerBlackMaskOverlay.DOFade(0, 0.3f).OnComplete(() =>
            {
                GameContainerBlackMaskOverlay.gameObject.SetActive(false);
            });
        }
    }

	private void TimeFrozenOnStart(GenericMessage message)
	{
		ForzenTimeOverlay.gameObject.SetActive(true);
	}

	private void TimeFrozenOnFinish(GenericMessage message)
	{
		ForzenTimeOverlay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Buttons the achievements icon.
	/// </summary>
	public void ButtonAchievementsIcon()
	{
	}

	/// <summary>
	/// Fades out the music and transitions to the character map scene.
	/// </summary>
	public void ButtonSceneLoadMap()
	{
		Reg.Instance.HideBannerAd();

		MasterAudio.FadeAllPlaylistsToVolume(0, 1);

		CameraTransitionMask.CallOnComplete += SwitchSceneOnComplete;
		CameraTransitionMask.TransitionIconEndScene();
	}
		/// <summary>
		/// Switches to the character map scene.
		/// </summary>
	public void SwitchSceneOnComplete()
	{
		BootController.SwitchScene("CharacterMapScene");
	}

	private void LevelGameTimeAdded(GenericMessage message)
	{
        int bonusTime = message.IntValue;

		// Time bonuses are ignored during overtime, so the fixed overtime clock cannot be
		// extended.
		if (Reg.Instance.GameInOvertime == true)
		{
			return;
		}

        // If the alert from a previous time bonus is still playing, it restarts. A new sequence is
        // then built over it, and both reset the alert to its original anchored position.
        if (_addingExtraTimeSequence != null && _addingExtraTimeSequence.IsPlaying() == true)
        {
            _addingExtraTimeSequence.Restart(true);
        }

        ExtraTimeBonusAlert.text = "+" + bonusTime;

        // The time is added at once; only the alert is animated.
        Reg.Instance.CurrentTime += bonusTime;

        _addingExtraTimeSequence = DOTween.Sequence();
        _addingExtraTimeSequence.AppendCallback(() =>
        {
            ExtraTimeBonusAlert.gameObject.SetActive(true);
            ExtraTimeBonusAlert.rectTransform.anchoredPosition = _originalExtraTimePosition;

            MasterAudio.PlaySound("ui_extraTime");
        });
        _addingExtraTimeSequence.AppendInterval(1f);
        _addingExtraTimeSequence.Append(ExtraTimeBonusAlert.rectTransform.DOMoveY(1, 1).SetRelative(true));
        _addingExtraTimeSequence.AppendCallback(() =>
        {
            ExtraTimeBonusAlert.gameObject.SetActive(false);
            ExtraTimeBonusAlert.rectTransform.anchoredPosition = _originalExtraTimePosition;
        });

        _addingExtraTimeSequence.Play();
    }

	public void RunIntroCountdownSequence()
	{
		Sequence introReadyGoSequence = DOTween.Sequence();

		introReadyGoSequence.AppendCallback(() =>
		{
			Reg.Instance.GameCutscene = true;
			IntroReadyGo_ReadyText.gameObject.SetActive(true);

			MasterAudio.PlaySound("intro_ready");
		});
		introReadyGoSequence.AppendInterval(0.9f);

		// Go!
		introReadyGoSequence.AppendCallback(() =>
		{
			// This resumes every tween that the pause menu stopped, then marks the game as running
			// before the start message goes out, so the listeners see a live game.
			ToggleGamePaused(false);
			Reg.Instance.GameRunning = true;
            Messenger.Broadcast<GenericMessage>(Constants.Messages.Global_GameStarted.ToString(), new GenericMessage { BoolValue = true });
		});
		introReadyGoSequence.AppendInterval(0.1f);

		introReadyGoSequence.AppendCallback(() =>
		{
			IntroReadyGo_ReadyText.gameObject.SetActive(false);
		});

		introReadyGoSequence.AppendCallback(() =>
		{
			IntroReadyGo_GoText.gameObject.SetActive(true);

			MasterAudio.PlaySound("intro_go");
		});
		introReadyGoSequence.Append(IntroReadyGo_GoText.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1f), 0.7f, 3, 1));
		introReadyGoSequence.AppendInterval(1f);

		// Remove cutscene mode
		introReadyGoSequence.AppendCallback(() =>
		{
			Reg.Instance.GameCutscene = false;
			IntroReadyGo_GoText.gameObject.SetActive(false);
		});
	}

	#endregion
}
