/*
 * Shows a scaled magic-ball effect at x 0, y 0. Its auto-tracking DestroyBlocksThinker hands each
 * interactable ball it touches to finger dragging, and after a second a finger release is sent and
 * the ability ends. OnAbilityStart must run before OnIntroCompleted, because CreateBeam stores the
 * pooled object that AnimateBeam later activates and reads.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class MagicCatAbility : BaseAbilityScript
{
    #region Fields

    private UnityEngine.GameObject _effectGameObject;

    #endregion

    #region Ctor

    public MagicCatAbility()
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
        CreateBeam();
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);
        AnimateBeam();
    }
    #endregion

    #region Private

    private void CreateBeam()
    {
        // Base scale for level 1 and for any level other than 2 or 3.
        var currentScale = 1.4f;
        if (_currentLevel == 2)
        {
            currentScale += UnityHelper.GetPercentageOfNumber(1, 50);

        }

        else if (_currentLevel == 3)
        {
            currentScale += UnityHelper.GetPercentageOfNumber(1, 100);
        }

        var magicBallEffect = ObjectPooler.Instance.GetPooledObject("Effect_Ability_MagicBall");
        magicBallEffect.transform.position = new UnityEngine.Vector3(0, 0, 1);
        magicBallEffect.transform.localScale = new UnityEngine.Vector3(currentScale, currentScale, currentScale);
        // The effect stays inactive here; AnimateBeam switches it on 0.1 s after the intro.
        _effectGameObject = magicBallEffect;
    }

    private void AnimateBeam()
    {
        MasterAudio.PlaySound("character_ability_magicCat");

        var abilitySequence = DOTween.Sequence();
        abilitySequence.AppendInterval(0.1f);
        abilitySequence.AppendCallback(() =>
        {
            _effectGameObject.gameObject.SetActive(true);
        });
        // SetRelative makes this a move by the offset: at most 0.001 on x and y and a full 1 on z,
        // over 0.001 s.
        abilitySequence.Append(
            _effectGameObject.transform.DOMove(new UnityEngine.Vector3(UnityEngine.Random.Range(-0.001f, 0.001f), UnityEngine.Random.Range(-0.001f, 0.001f), 1), 0.001f)
                .SetRelative());
        // This one-second wait is the window in which the trigger collects balls before
        // RunCollision.
        abilitySequence.AppendInterval(1f);
        abilitySequence.AppendCallback(() =>
        {
            //Trigger Collisions
            _effectGameObject.GetComponent<DestroyBlocksThinker>().RunCollision();

            _effectGameObject.gameObject.SetActive(false);

            Reg.Instance.GameCutscene = false;

            //Messenger
            Messenger.Broadcast(Constants.Messages.CharacterAbility_OnFinish.ToString(), new GenericMessage());
        });
    }

    #endregion
}
