/*
 * When the intro completes, marks a random set of interactable non-egg balls as large and pushes
 * every interactable ball with an explosion force. It then plays a sound and broadcasts
 * CharacterAbility_OnFinish. If no interactable non-egg ball exists, the push and the sound are
 * skipped, but the finish message is still sent. The number of balls made large follows the level
 * read in OnEnable.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Linq;

public class MondayCatAbility : BaseAbilityScript
{
    #region Fields

    private UnityEngine.GameObject _effectGameObject;
    private int _numberOfBallsToConvert;

    #endregion

    #region Ctor

    public MondayCatAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Monobehaviour

    public override void OnEnable()
    {
        base.OnEnable();

        // Level 1 enlarges 1 ball, level 2 enlarges 2 and level 3 enlarges 3; other levels keep
        // the previous value, which is 0 on the first enable.
        if (_currentLevel == 1)
        {
            _numberOfBallsToConvert = 1;
        }
        else if (_currentLevel == 2)
        {
            _numberOfBallsToConvert = 2;

        }

        else if (_currentLevel == 3)
        {
            _numberOfBallsToConvert = 3;
        }
    }

    #endregion

    #region Public

    public override void OnAbilityStart(GenericMessage message)
    {
        base.OnAbilityStart(message);
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);

        Reg.Instance.GameCutscene = false;
        AnimateEffect();
    }
    #endregion

    #region Private

    private void AnimateEffect()
    {
        //Convert random normal balls into large balls
        var allGameBalls = UnityEngine.GameObject.FindGameObjectsWithTag("GameBall").ToList();
        var interactableBalls =
            allGameBalls.Where(
                q =>
                    q.GetComponent<GameBall>().IsInteractable() && q.GetComponent<GameBall>().GetBallType() != BallType.Egg &&
                    q.GetComponent<GameBall>().GetBallType() != BallType.EggSmall).ToList();

        if (interactableBalls.Count > 0)
        {
            var ballsToConvert = interactableBalls.GetRandomItemsFromList(_numberOfBallsToConvert).ToList();

            foreach (var ballToConvert in ballsToConvert)
            {
                ballToConvert.GetComponent<GameBall>().SetLargeBall(true);
            }

            //Explosion on all interactable balls
            foreach (var ball in allGameBalls)
            {
                var script = ball.GetComponent<GameBall>();
                if (script.IsInteractable())
                {
                    var rigidBody = script.GetComponent<UnityEngine.Rigidbody2D>();
                    // The origin is taken per ball: a random x up to 8 units either side of it, 1
                    // unit below it, and the same z, with 800f and 30f as the other arguments.
                    // Example: a ball at (2, 3) gets an origin with x in [-6, 10] and y 2.
                    rigidBody.AddExplosionForce(800f,
                        new UnityEngine.Vector3(
                            UnityEngine.Random.Range(script.transform.position.x - 8f, script.transform.position.x + 8f),
                            script.transform.position.y - 1f, script.transform.position.z), 30f);
                }
            }

            //Audio
            MasterAudio.PlaySound("character_ability_mondayCat");
        }

        //Messenger
        Messenger.Broadcast(Constants.Messages.CharacterAbility_OnFinish.ToString(), new GenericMessage());
    }

    #endregion
}
