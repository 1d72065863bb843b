/*
 * Places wobbling egg effects on randomly chosen balls when the ability intro completes, then ends
 * the ability after a fixed delay. OnEnable picks how many balls to mark from the level (2, 3 or
 * 4). CreateEffect keeps interactable balls that are not type 5, spawns a pooled effect on each
 * chosen one, plays the sound and schedules the finish broadcast.
 */
using System.Linq;
using Constants;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class ChickenCatAbility : BaseAbilityScript
{
    #region Variables

    private GameObject _effectGameObject;
    private int _numberOfBallsToConvert;

    #endregion

    #region Constructors

    /// <summary>
    /// The fever length is written into the shared Reg instance when the object is built, and it is
    /// zero here.
    /// </summary>
    public ChickenCatAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Methods

    public override void OnEnable()
    {
        base.OnEnable();

        // A level of 0 matches no branch and leaves the count at 0.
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

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);
        this.CreateEffect();
    }

    #endregion

    #region Other Methods

    private void CreateEffect()
    {
        var allBalls = GameObject.FindGameObjectsWithTag("GameBall");

        var randomBalls =
            allBalls.Where(q => q.GetComponent<GameBall>().IsInteractable(true)
                                && q.GetComponent<GameBall>().GetBallType() != 5).ToList();

        if (randomBalls.Count > 0)
        {
            var randomChosenBalls = randomBalls.GetRandomItemsFromList(_numberOfBallsToConvert).ToList();

            foreach (var ball in randomChosenBalls)
            {
                var effect = ObjectPooler.Instance.GetPooledObject("Effect_Ability_Eggfall");
                effect.transform.position = ball.transform.position;
                effect.gameObject.SetActive(true);

                // Each loop is two 1-second punches, one each way, and four loops make the wobble
                // last about 8 seconds. That runs well past the finish at 1.2 seconds.
                var punchSequence = DOTween.Sequence();

                punchSequence.Append(effect.transform.DOPunchRotation(new Vector3(0f, 0f, -40f), 1f, 2, 1f));
                punchSequence.Append(effect.transform.DOPunchRotation(new Vector3(0f, 0f, 40f), 1f, 2, 1f));

                punchSequence.SetLoops(4);
                punchSequence.Play();
            }
        }
        MasterAudio.PlaySound("character_ability_cupcakeCat");
        var sequence = DOTween.Sequence();
        sequence.AppendInterval(1.2f);
        // Finish is broadcast even when no candidate ball exists, so the cutscene always ends.
        sequence.AppendCallback(() =>
        {
            // The cutscene flag is cleared and the finger cancel is simulated before finish is
            // broadcast, so finish listeners already see GameCutscene false.
            Reg.Instance.GameCutscene = false;
            GameManager.Instance.SimulateFingerCancel();
            Messenger.Broadcast(Messages.CharacterAbility_OnFinish.ToString(),
                new GenericMessage());
        });
        sequence.Play();
    }

    #endregion
}
