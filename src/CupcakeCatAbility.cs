/*
 * Marks randomly chosen interactable balls with wobbling cupcake effects once the ability intro
 * ends, then closes the ability 1.2 seconds later. OnEnable sets how many balls to mark from the
 * level (1, 2 or 3). CreateEffect places one pooled effect at each chosen ball, plays the sound
 * and schedules the release, the cutscene reset and the finish broadcast. Unlike the chicken
 * ability, no ball type is excluded.
 */
using System.Linq;
using Constants;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class CupcakeCatAbility : BaseAbilityScript
{
    #region Variables

    private GameObject _effectGameObject;
    private int _numberOfBallsToConvert;

    #endregion

    #region Constructors

    /// <summary>
    /// The fever length is set to zero on the shared Reg instance at construction.
    /// </summary>
    public CupcakeCatAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Methods

    public override void OnEnable()
    {
        base.OnEnable();

        // With _currentLevel still 0, none of these branches run and the count stays 0.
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
            allBalls.Where(q => q.GetComponent<GameBall>().IsInteractable(true)).ToList();

        // With no interactable balls, nothing is converted, but the finish below still runs.
        if (randomBalls.Count > 0)
        {
            var randomChosenBalls = randomBalls.GetRandomItemsFromList(_numberOfBallsToConvert).ToList();

            foreach (var ball in randomChosenBalls)
            {
                var effect = ObjectPooler.Instance.GetPooledObject("Effect_Ability_Cupcake");
                effect.transform.position = ball.transform.position;
                effect.gameObject.SetActive(true);

                // Each loop has two opposite 1-second punch rotations, and there are four loops.
                // Each effect therefore keeps wobbling about 8 seconds, long after the finish
                // fires at 1.2 seconds.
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
        sequence.AppendCallback(() =>
        {
            // A finger release at the origin is simulated before the cutscene flag is cleared and
            // finish is broadcast.
            GameManager.Instance.SimulateFingerReleased(Vector2.zero);

            Reg.Instance.GameCutscene = false;
            Messenger.Broadcast(Messages.CharacterAbility_OnFinish.ToString(),
                new GenericMessage());
        });
        sequence.Play();
    }

    #endregion
}
