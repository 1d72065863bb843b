/*
 * Once the ability intro completes, picks a random set of interactable balls that are not eggs and
 * turns each into an EggSmall with a pickup effect on it. It then broadcasts
 * CharacterAbility_OnFinish straight away. The number picked rises with the ability level read in
 * OnEnable.
 */
using System.Linq;
using DarkTonic.MasterAudio;

public class JailhouseAbility : BaseAbilityScript
{
    #region Fields

    private UnityEngine.GameObject _effectGameObject;
    private int _numberOfBallsToConvert;

    #endregion

    #region Ctor

    public JailhouseAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Monobehaviour

    public override void OnEnable()
    {
        base.OnEnable();

        // Level 1 converts 2 balls, level 2 converts 3 and level 3 converts 4; any other level
        // keeps the previous value, which is 0 on the first enable.
        if (_currentLevel == 1)
        {
            _numberOfBallsToConvert = 2;
        }
        else if (_currentLevel == 2)
        {
            _numberOfBallsToConvert = 3;

        }

        else if (_currentLevel == 3)
        {
            _numberOfBallsToConvert = 4;
        }
    }


    #endregion

    #region Public

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);

        // Cleared before AnimateEffect, which does all its work synchronously and ends by
        // broadcasting the finish message.
        Reg.Instance.GameCutscene = false;
        AnimateEffect();
    }
    #endregion

    #region Private
    private void AnimateEffect()
    {
        var allGameBalls = UnityEngine.GameObject.FindGameObjectsWithTag("GameBall").ToList();
        // Eggs of both sizes are left out, so a ball converted in an earlier use is not picked
        // again.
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
                ballToConvert.GetComponent<GameBall>().SetBallType(BallType.EggSmall);

                //Show effect
                var abilityEffect = ObjectPooler.Instance.GetPooledObject("Effect_Pickup_Generic");
                abilityEffect.transform.position = ballToConvert.transform.position;
                abilityEffect.gameObject.SetActive(true);
            }
        }

        //Messenger
        Messenger.Broadcast(Constants.Messages.CharacterAbility_OnFinish.ToString(), new GenericMessage());
    }
    #endregion
}
