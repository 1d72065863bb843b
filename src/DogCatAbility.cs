/*
 * Chases off balls of the most common type. At intro completion, AnimateEffect finds the most
 * frequent type in the level's cached ball list. It then makes up to _numberOfBallsToChase
 * interactable balls of that type uninteractable and sends each one running sideways. The level
 * sets this cap at 3, 6 or 100. Two seconds after the chase begins, a new ball wave is created and
 * finish is broadcast.
 */
using System.Linq;
using Constants;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class DogCatAbility : BaseAbilityScript
{
    #region Variables

    private int _numberOfBallsToChase;
    #endregion

    #region Constructors

    public DogCatAbility()
    {
    }

    #endregion

    #region Methods

    public override void OnEnable()
    {
        base.OnEnable();

        // Unlike most of the other abilities, the fever length is set here on enable rather than
        // in the constructor.
        Reg.Instance.FeverModeLength = 0;

        if (_currentLevel == 1)
        {
            _numberOfBallsToChase = 3;
        }
        else if (_currentLevel == 2)
        {
            _numberOfBallsToChase = 6;
        }
        else if (_currentLevel == 3)
        {
            _numberOfBallsToChase = 100;
        }
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);
        this.AnimateEffect();
    }

    #endregion

    #region Other Methods

    private void AnimateEffect()
    {
        var allBallInLevel = Reg.Instance.CachedAllBallInLevel;

        // Type 10, magic and bomb entries are dropped, so they can never be chosen as the target
        // type.
        allBallInLevel.RemoveAll(q => q == 10);
        allBallInLevel.RemoveAll(q => q == BallType.Magic);
        allBallInLevel.RemoveAll(q => q == BallType.Bomb);

        // GroupBy keeps first-appearance order and OrderByDescending is stable, so ties go to the
        // earlier type. With types [1, 2, 2, 3, 3], groups 2 and 3 both count 2 and type 2 wins.
        var groupBallTypes = allBallInLevel.GroupBy(i => i);

        // Sorting by descending count and taking First yields the most frequent type. An empty
        // list makes First throw.
        var mostBallsOfSameType = groupBallTypes.OrderByDescending(q => q.Count()).First().Key;

        var allBalls = GameObject.FindGameObjectsWithTag("GameBall");
        var numberOfBalls = 0;

        foreach (var ball in allBalls)
        {
            var gameBall = ball.GetComponent<GameBall>();
            if (gameBall.IsInteractable(true))
            {
                if (gameBall.GetBallType() == mostBallsOfSameType)
                {
                    // The ball is made non-interactable and its collider is disabled before its
                    // tween starts. The collider is re-enabled only when the tween hides the ball.
                    gameBall.SetInteractable(false, false);
                    gameBall.GetComponent<CircleCollider2D>().enabled = false;
                    this.RunAwayTween(gameBall);
                    numberOfBalls++;
                    // The counter rises only for matching balls, so the loop stops at the cap or
                    // when the balls run out. At level 3, the cap of 100 is reached only if that
                    // many balls match.
                    if (numberOfBalls == _numberOfBallsToChase)
                    {
                        break;
                    }
                }
            }
        }

        var sequence = DOTween.Sequence();
        // The 2-second wait ends before each runaway tween hides its ball at 3 seconds (1 s shake,
        // 1 s move, 1 s pause). The new wave and the finish therefore come while chased balls are
        // still visible.
        sequence.AppendInterval(2f);
        sequence.AppendCallback(() =>
        {
            Reg.Instance.GameCutscene = false;
            GameManager.Instance.CreateNewBallWave();
            Messenger.Broadcast(Messages.CharacterAbility_OnFinish.ToString(),
                new GenericMessage());
        });
    }

    private void RunAwayTween(GameBall targetObject)
    {
        // A sorting order of 300 raises the fleeing ball's draw order. NumberOfBalls drops right
        // away, not when the ball is hidden.
        targetObject.transform.FindChild("Sprite").GetComponent<SpriteRenderer>().sortingOrder = 300;
        Reg.Instance.NumberOfBalls--;

        MasterAudio.PlaySound("character_ability_dogBark");

        var sequence = DOTween.Sequence();

        sequence.Append(targetObject.transform.DOShakePosition(1f, new Vector3(0.2f, 0.2f, 0f)));

        // Balls left of x = 0 move 6 units further left. All others, including a ball at exactly
        // 0, move 6 units right.
        if (targetObject.transform.position.x < 0)
        {
            sequence.Append(targetObject.transform.DOMoveX(-6f, 1f).SetRelative(true));
        }
        else
        {
            sequence.Append(targetObject.transform.DOMoveX(6f, 1f).SetRelative(true));
        }

        sequence.AppendInterval(1f);
        sequence.AppendCallback(() =>
        {
            targetObject.gameObject.SetActive(false);
            // List.Remove drops only one entry of the ball's type, so each hidden ball takes
            // exactly one entry out of the cached list.
            Reg.Instance.CachedAllBallInLevel.Remove(targetObject.GetBallType());
            targetObject.GetComponent<CircleCollider2D>().enabled = true;
        });

        sequence.Play();
    }

    #endregion
}
