using System;
using System.Collections.Generic;
using System.Linq;
using Constants;
using UnityEngine;

/// <summary>
/// GameScene's own manager: sets up the round (level values, current character, its ability,
/// object pools), keeps the score and combo, and hands ball and line work to the spawner and the
/// line tracker.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Singleton

    private static GameManager _gameManager = null;

    public static GameManager Instance
    {
        get { return _gameManager; }
    }

    #endregion

    #region Scene Fields

    public BallSpawner BallSpawner;
    public BallLineTracker BallLineTracker;
    public TutorialManager TutorialManager;

    [Header("Level")]
    public int RoundLength = 60;
    public int MinNumberOfBallsOnScreen = 46;
    public int NumberOfBallsToCreateMagic = 7;
    public int NumberOfBallsToCreateLarge = 7;
    public int ChanceOfGeneratingLargeBall = 30;
    public int FeverScoreActivationAmount = 50000;
    public int NumberOfBallTypesInRound = 5;

    [Header("Pool Sizes")]
    public int GameBallPoolSize = 80;
    public int OtherPoolSize = 5;

    #endregion

    #region Members

    /// <summary>
    /// Seconds a combo lasts without a new line.
    /// </summary>
    private const float ComboTimerLength = 4f;

    private CharacterMath _characterMath;
    private BaseAbilityScript _characterAbility;

    #endregion

    #region Monobehaviour

    private void Awake()
    {
        // A second instance only logs an error, then takes over as Instance.
        if (_gameManager != null)
        {
            Debug.LogError(name + ": error: already initialized", this);
        }

        _gameManager = this;
        _characterMath = new CharacterMath();

        // ResetProperties clears the high score and the tutorial flag, so Load brings the saved
        // ones back.
        Reg.Instance.ResetProperties();
        Reg.Instance.Load();

        // level values
        Reg.Instance.MinNumberOfBallsOnScreen = MinNumberOfBallsOnScreen;
        Reg.Instance.NumberOfBallsToCreateMagic = NumberOfBallsToCreateMagic;
        Reg.Instance.NumberOfBallsToCreateLarge = NumberOfBallsToCreateLarge;
        Reg.Instance.ChanceOfGeneratingLargeBall = ChanceOfGeneratingLargeBall;
        Reg.Instance.FeverScoreActivationAmount = FeverScoreActivationAmount;
        Reg.Instance.BallBombsEnabled = true;
        Reg.Instance.BallMagicEnabled = true;
        Reg.Instance.LevelIntroEnabled = true;
        Reg.Instance.CharacterLevelAbilitiesEnabled = true;

        Reg.Instance.CurrentTime = RoundLength;
        if (Debug.isDebugBuild && Reg.Instance.ForceGameTimeLength > 0)
        {
            Reg.Instance.CurrentTime = Reg.Instance.ForceGameTimeLength;
        }

        // current character
        List<Model_Character> allCharacters = DatabaseManager.Instance.GetAllCharacters();
        Reg.Instance.CurrentCharacter = allCharacters.FirstOrDefault(q => q.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID);

        // The tutorial fills its own ball types.
        if (!Reg.Instance.Tutorial_Enabled)
        {
            int currentBallType = Reg.Instance.CurrentCharacter.BallTypeID;
            List<int> otherBallTypes = allCharacters.Where(q => q.BallTypeID != currentBallType).Select(q => q.BallTypeID).ToList();
            Reg.Instance.UniqueBallTypesInLevel.Add(currentBallType);
            Reg.Instance.UniqueBallTypesInLevel.AddRange(otherBallTypes.GetRandomItemsFromList(NumberOfBallTypesInRound - 1));
        }

        // object pools
        foreach (Pooling pool in Enum.GetValues(typeof(Pooling)))
        {
            ObjectPooler.Instance.AddNewGroupToPool(pool.ToString(), pool == Pooling.GameBall ? GameBallPoolSize : OtherPoolSize);
        }

        // A disabled TutorialManager still has its Instance, but its Start never runs.
        TutorialManager.enabled = Reg.Instance.Tutorial_Enabled;

        // The ability reads its tier in OnEnable, so the level is set first.
        _characterAbility = (BaseAbilityScript)Activator.CreateInstance(Reg.Instance.CurrentCharacter.AbilityType);
        _characterAbility.SetAbilityLevel(_characterMath.GetLevelFromExperience(Reg.Instance.CurrentCharacter.ExperienceGained));
        _characterAbility.OnEnable();
        Reg.Instance.CurrentCharacterAbility = _characterAbility;
    }

    private void Start()
    {
        // With a time bonus, InterfaceManager shows it and then runs the intro countdown itself.
        int bonusTime = _characterMath.GetGameTimeWithLevelAbility();
        if (bonusTime > 0)
        {
            Messenger.Broadcast(Messages.LevelAbility_TimeAdded.ToString(), new GenericMessage { IntValue = bonusTime });
        }
        else
        {
            InterfaceManager.Instance.RunIntroCountdownSequence();
        }
    }

    private void OnDestroy()
    {
        if (_gameManager != null)
        {
            _gameManager = null;
        }

        if (_characterAbility != null)
        {
            _characterAbility.OnDisable();
        }
    }

    #endregion

    #region Score

    /// <summary>
    /// Scores a destroyed line: balls x 100 x the combo counter, e.g. three balls on a fresh combo
    /// give 300. With updateCombo the first line starts the combo and each later one raises it by
    /// one; either way its timer goes back to 4 seconds. InterfaceManager counts the timer down.
    /// </summary>
    public int IncrementGamePoints(int ballsDestroyed, bool updateCombo, bool wasSimulatedTouchEvent)
    {
        if (updateCombo)
        {
            if (Reg.Instance.CurrentComboCounter == 0)
            {
                // Fever mode's frozen combo bonus starts the combo at x2.
                Reg.Instance.CurrentComboCounter = Reg.Instance.BonusComboFrozen ? 2 : 1;
                Reg.Instance.CurrentComboTimer = ComboTimerLength;
                Messenger.Broadcast(Messages.Balls_Combo_Started.ToString(), new GenericMessage());
            }
            else
            {
                Reg.Instance.CurrentComboCounter++;
                Reg.Instance.CurrentComboTimer = ComboTimerLength;
                Messenger.Broadcast(Messages.Balls_Combo_Updated.ToString(), new GenericMessage());
            }
        }

        int points = ballsDestroyed * 100 * Mathf.Max(1, Reg.Instance.CurrentComboCounter);
        Reg.Instance.CurrentScore += points;

        // The ability button does not charge from points flagged as simulated.
        Messenger.Broadcast(Messages.Level_Points_Updated.ToString(), new GenericMessage { IntValue = points, BoolValue = wasSimulatedTouchEvent });
        return points;
    }

    /// <summary>
    /// The balls in the current line, a large ball counting as 4.
    /// </summary>
    public int GetTotalNumberOfBallsInLine()
    {
        return Reg.Instance.CurrentBallsInLine.Sum(q => q.IsLargeBall() ? 4 : 1);
    }

    #endregion

    #region Balls

    public void CreateNewBallWave()
    {
        BallSpawner.CreateNewBallWave();
    }

    public void CreateMagicBall(Vector2 position)
    {
        BallSpawner.CreateMagicBall(position);
    }

    /// <summary>
    /// A pooled ball of that type, not yet active.
    /// </summary>
    public GameObject CreateGameBallObject(Vector2 position, int ballType, int ballSpriteIndex)
    {
        return BallSpawner.CreateBallGameObject(position, ballType, ballSpriteIndex);
    }

    #endregion

    #region Line

    public void ForceClearDrawingLine()
    {
        BallLineTracker.ForceClearDrawingLine();
    }

    public void SimulateFingerDragging(GameBall ball)
    {
        BallLineTracker.SimulateFingerDragging(ball);
    }

    public void SimulateFingerReleased(Vector2 releasePosition)
    {
        BallLineTracker.SimulateFingerReleased(releasePosition);
    }

    /// <summary>
    /// Drops the current line without scoring: its balls go back to their default state and line
    /// drawing comes back on.
    /// </summary>
    public void SimulateFingerCancel()
    {
        foreach (GameBall ball in Reg.Instance.CurrentBallsInLine)
        {
            ball.SetBallStateDefault();
        }
        Reg.Instance.CurrentBallsInLine.Clear();

        // Releasing an empty line scores nothing and turns line drawing back on.
        BallLineTracker.SimulateFingerReleased(Vector2.zero);
    }

    #endregion

    #region Debug

    public void PrintDebug(string message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    #endregion
}
