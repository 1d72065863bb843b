/*
 * Spawns the game's balls from pooled objects at this object's height. A game-start message
 * creates a wave and keeps retrying every 0.3 s until Reg.Instance.NumberOfBalls reaches the
 * on-screen minimum, and each wave also schedules one more fill check of its own. A wave holds up
 * to six balls picked from the level's types, with bomb and repeat-colour rules, and every picked
 * type is appended to Reg.Instance.CachedAllBallInLevel. A destroyed line long enough sets a flag
 * that lets the next wave roll for a large ball standing in for up to four small ones.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BallSpawner : MonoBehaviour
{
    #region Members
    /// <summary>
    /// Set when a destroyed line reaches NumberOfBallsToCreateLarge, and cleared by the next wave
    /// whether or not its roll succeeds.
    /// </summary>
    private bool _largeBallClearRequirementMet;
    private List<Model_Character> _allCharacters;
    private CharacterMath _characterMath;
    /// <summary>
    /// Once set, later start-screen fills stop after their first wait.
    /// </summary>
    private bool _startFinished;

    #endregion
    // Use this for initialization
    void Awake()
    {
        // Handlers added here are removed with the same pairs in OnDestroy, so a destroyed spawner
        // receives no messages.
        Messenger.AddListener<BallLineDestroyedMessage>(Constants.Messages.Balls_Line_Destroyed_Started.ToString(), Balls_Line_Destroyed);
        Messenger.AddListener<GenericMessage>(Constants.Messages.Global_GameStarted.ToString(), StartBallSpawner);

        _characterMath = new CharacterMath();
        _allCharacters = DatabaseManager.Instance.GetAllCharacters(false, true);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<BallLineDestroyedMessage>(Constants.Messages.Balls_Line_Destroyed_Started.ToString(), Balls_Line_Destroyed);
        Messenger.RemoveListener<GenericMessage>(Constants.Messages.Global_GameStarted.ToString(), StartBallSpawner);
    }

    void StartBallSpawner(GenericMessage message)
    {
        CreateNewBallLine();
        StartCoroutine(WaitAndFillStartScreen());
    }

    private void Balls_Line_Destroyed(BallLineDestroyedMessage message)
    {
        if (message.NumberBallsDestroyed >= Reg.Instance.NumberOfBallsToCreateLarge)
        {
            _largeBallClearRequirementMet = true;
        }
    }

    private void CreateNewBallLine()
    {
        if (Reg.Instance.BallSpawnerEnabled == false)
        {
            return;
        }

        // Allow a maximum of 6 balls to be generated in each wave, for the higher level limits.
        int numberOfBallsToCreate = Mathf.Clamp(Reg.Instance.MinNumberOfBallsOnScreen - Reg.Instance.NumberOfBalls, 0, 6);
        if (numberOfBallsToCreate == 0)
        {
            return;
        }
        var allBallsToCreate = CreateRandomBallGroup(numberOfBallsToCreate);

        if (_largeBallClearRequirementMet)
        {
            _largeBallClearRequirementMet = false;
            int largeBallAbilityBonus = _characterMath.GetLargeBallChanceWithLevelAbility();
            var largeBallRandomChance = Reg.Instance.ChanceOfGeneratingLargeBall + largeBallAbilityBonus;
            if (Reg.Instance.ForceHighLargeBallRate && Debug.isDebugBuild)
            {
                // Debug builds can force an 85 chance.
                largeBallRandomChance = 85;
            }
            var generateLargeBallRandom = UnityHelper.RollRandomChance(largeBallRandomChance);
            if (generateLargeBallRandom)
            {
                // The large ball takes the first picked ball's type and is skipped when that type
                // is a bomb.
                var characterRandom = allBallsToCreate.FirstOrDefault();
                if (characterRandom.BallTypeID != BallType.Bomb)
                {
                    // Random.Range with ints excludes the upper bound, so each side is 0 to 1.2,
                    // and the x lies within -1.2 to 1.2.
                    float largeBallX = Random.Range(-(Random.Range(0, 4) * 0.4f), Random.Range(0, 4) * 0.4f);
                    var ball = ObjectPooler.Instance.GetPooledObject(Constants.Pooling.GameBall.ToString());

                    ball.transform.position = new Vector3(largeBallX, this.transform.position.y, this.transform.position.z);
                    ball.gameObject.SetActive(true);
                    ball.GetComponent<GameBall>().SetBallType(characterRandom.BallTypeID, characterRandom.BallSpriteIndex);
                    ball.GetComponent<GameBall>().SetLargeBall(true);

                    // Increase number of balls, remove balls from spawning group.
                    var ballsToDestroy = Mathf.Min(4, allBallsToCreate.Count);
                    Reg.Instance.NumberOfBalls += ballsToDestroy;
                    allBallsToCreate.RemoveRange(0, ballsToDestroy);
                }
            }
        }

        for (int i = 0; i < allBallsToCreate.Count; i++)
        {
            // Spread grows with index: the first ball lands at x 0 and spawner height, and the
            // fourth within 1.2 either side and up to 1.2 higher.
            float ballX = Random.Range(-(i * 0.4f), i * 0.4f);
            float ballY = Random.Range(0, i * 0.4f);
            var ball = CreateBallGameObject(new Vector3(ballX, this.transform.position.y + ballY, this.transform.position.z), allBallsToCreate[i].BallTypeID,
                allBallsToCreate[i].BallSpriteIndex);
            ball.gameObject.SetActive(true);
            Reg.Instance.NumberOfBalls++;
        }

        // Each wave that spawns schedules another check, so waves repeat until the count reaches
        // the minimum.
        StartCoroutine(WaitAndFillScreen());

        Messenger.Broadcast(Constants.Messages.Balls_Line_Created.ToString(), new GenericMessage());
    }

    /// <summary>
    /// Returns the pooled ball positioned and typed but still inactive; callers activate it.
    /// </summary>
    public GameObject CreateBallGameObject(Vector2 position, int ballType, int ballSpriteIndex)
    {
        var ball = ObjectPooler.Instance.GetPooledObject(Constants.Pooling.GameBall.ToString());
        ball.transform.position = position;
        ball.GetComponent<GameBall>().SetBallType(ballType, ballSpriteIndex);
        return ball;
    }

    private List<Model_Character> CreateRandomBallGroup(int numberOfBallsToCreate)
    {
        var newBallGroup = new List<Model_Character>();
        for (int i = 0; i < numberOfBallsToCreate; i++)
        {
            var ballRandomType = UnityHelper.GetRandomItemFromList(Reg.Instance.UniqueBallTypesInLevel);
            int bombAbilityBonus = _characterMath.GetBombChanceWithLevelAbility();
            // Bomb chance is 2 plus the ability bonus, or 100 when a debug build forces it.
            int generateBombRandomChance = 2 + bombAbilityBonus;
            if (Reg.Instance.ForceHighBombRate && Debug.isDebugBuild)
            {
                generateBombRandomChance = 100;
            }
            var generateBombBallRandom = UnityHelper.RollRandomChance(generateBombRandomChance);
            if (generateBombBallRandom)
            {
                // Exception of only generating max 2 bombs in level, else take color type from above.
                var bombCount = Reg.Instance.CachedAllBallInLevel.Count(q => q == BallType.Bomb);
                // Force bomb generation only if under threshold
                if (bombCount < 2 && Reg.Instance.BallBombsEnabled)
                {
                    ballRandomType = BallType.Bomb;
                }
            }

            // Exception from generating balls of the same type in the same wave. 25% chance that this happens.
            if (newBallGroup.Count > 0 && ballRandomType != BallType.Bomb && ballRandomType != BallType.Magic && Reg.Instance.GameInOvertime == false)
            {
                var lastGeneratedBallType = newBallGroup.Last().BallTypeID;
                if (lastGeneratedBallType != BallType.Bomb)
                {
                    var generateSameAsPrevious = UnityHelper.RollRandomChance(25);
                    if (generateSameAsPrevious)
                    {
                        ballRandomType = lastGeneratedBallType;
                    }
                }
            }

            if (Reg.Instance.ForceOneBallType && Debug.isDebugBuild)
            {
                ballRandomType = 0;
            }

            // Every picked type is recorded, which feeds the bomb count above.
            Reg.Instance.CachedAllBallInLevel.Add(ballRandomType);
            newBallGroup.Add(_allCharacters.FirstOrDefault(q => q.BallTypeID == ballRandomType));
        }

        return newBallGroup;
    }

    /// <summary>
    /// Repeats through fresh coroutines every 0.3 s until enough balls exist.
    /// </summary>
    IEnumerator WaitAndFillStartScreen()
    {
        yield return new WaitForSeconds(0.3f);
        if (Reg.Instance.NumberOfBalls < Reg.Instance.MinNumberOfBallsOnScreen && _startFinished == false)
        {
            CreateNewBallLine();
            StartCoroutine(WaitAndFillStartScreen());
        }
        else
        {
            _startFinished = true;
        }
    }

    /// <summary>
    /// Checks once after 0.3 s.
    /// </summary>
    IEnumerator WaitAndFillScreen()
    {
        yield return new WaitForSeconds(0.3f);
        if (Reg.Instance.NumberOfBalls < Reg.Instance.MinNumberOfBallsOnScreen)
        {
            CreateNewBallLine();
        }
    }

    /// <summary>
    /// Does nothing when magic balls are disabled; otherwise places an interactable magic ball at
    /// the given position.
    /// </summary>
    public void CreateMagicBall(Vector2 position)
    {
        if (Reg.Instance.BallMagicEnabled == false)
            return;
        var magicBall = ObjectPooler.Instance.GetPooledObject(Constants.Pooling.GameBall.ToString());
        magicBall.gameObject.SetActive(true);
        magicBall.GetComponent<GameBall>().SetBallType(BallType.Magic);
        magicBall.GetComponent<GameBall>().SetInteractable(true);
        magicBall.transform.position = position;
    }

    public void CreateNewBallWave()
    {
        CreateNewBallLine();
    }
}
