/*
 * Shows a level-scaled bite effect at x 0, y 0 whose DestroyBlocksThinker holds the balls it
 * touches. 0.3 s later every held ball, eggs and large balls included, goes to finger dragging.
 * 0.3 s after that it sends a finger release, hides the effect and ends the ability.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class SabretoothAbility : BaseAbilityScript
{
    #region Fields
    #endregion

    #region Ctor

    public SabretoothAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Monobehaviour

    public override void OnEnable()
    {
        base.OnEnable();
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
        AnimateEffect();
    }
    #endregion

    #region Private

    private void AnimateEffect()
    {
        var currentScale = 1f;

        // Level 1 keeps the default of 1; level 2 is 1.2 and level 3 is 1.5, so each level gets a
        // larger zone.
        if (_currentLevel == 2)
        {
            currentScale = 1 + UnityHelper.GetPercentageOfNumber(1, 20);

        }

        else if (_currentLevel == 3)
        {
            currentScale = 1 + UnityHelper.GetPercentageOfNumber(1, 50);
        }

        MasterAudio.PlaySound("character_ability_biteAttack");
        var effect = ObjectPooler.Instance.GetPooledObject("Effect_Ability_BiteAttack");
        effect.transform.position = new UnityEngine.Vector3(0, 0, 1);
        effect.transform.localScale = new UnityEngine.Vector3(currentScale, currentScale, 1);
        var thinker = effect.gameObject.GetComponent<DestroyBlocksThinker>();
        // Must be cleared before the SetActive below, because the thinker reads it on each trigger
        // enter and rebuilds its held list on enable.
        thinker.AutoTrackBalls = false;
        effect.gameObject.SetActive(true);


        var abilitySequence = DOTween.Sequence();
        // SetRelative makes this a shift of at most 0.001 on x and y and 1 on z, done in 0.001 s.
        abilitySequence.Append(effect.transform.DOMove(new UnityEngine.Vector3(UnityEngine.Random.Range(-0.001f, 0.001f), UnityEngine.Random.Range(-0.001f, 0.001f), 1), 0.001f).SetRelative());
        abilitySequence.AppendInterval(0.3f);
        abilitySequence.AppendCallback(() =>
        {
            // Called with no argument, so unlike the ninja attack nothing held is filtered out.
            thinker.SimulateFingerDragging();
        });
        abilitySequence.AppendInterval(0.3f);
        abilitySequence.AppendCallback(() =>
        {
            //Trigger Collisions
            thinker.RunCollision();

            effect.gameObject.SetActive(false);

            Reg.Instance.GameCutscene = false;

            //Messenger
            Messenger.Broadcast(Constants.Messages.CharacterAbility_OnFinish.ToString(), new GenericMessage());
            
        });
    }

    #endregion
}
