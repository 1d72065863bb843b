/*
 * Fires a widening horizontal beam. OnAbilityStart places a pooled beam at the origin with its
 * foreground squeezed to 0.1 width. OnIntroCompleted widens the beam to a level-dependent scale
 * while the background fades, runs the foreground's DestroyBlocksThinker collision, hides the beam
 * and broadcasts finish. _effectGameObject carries the beam between the two handlers, so start
 * must come before intro completion.
 */
using Constants;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class HorizontalClearAbility : BaseAbilityScript
{
    #region Variables

    private GameObject _effectGameObject;

    #endregion

    #region Constructors

    public HorizontalClearAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Methods

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnAbilityStart(GenericMessage message)
    {
        base.OnAbilityStart(message);
        this.CreateBeam();
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);
        this.AnimateBeam();
    }

    #endregion

    #region Other Methods

    private void CreateBeam()
    {
        var effect = ObjectPooler.Instance.GetPooledObject("Effect_CharacterAbility_HorizontalBeamShot");
        effect.transform.position = new Vector3(0f, 0f, 1f);
        effect.gameObject.SetActive(true);
        var foregroundGameObject = effect.transform.FindChild("Foreground");
        var foregroundSprite = foregroundGameObject.GetComponent<SpriteRenderer>();
        // Starting the foreground at an x scale of 0.1 lets the tween grow it from a thin line.
        foregroundSprite.transform.localScale = new Vector3(0.1f, 1f, 1f);
        _effectGameObject = effect;
    }

    private void AnimateBeam()
    {
        MasterAudio.PlaySound("character_ability_horizontalBeam");
        // Level 1, and any level that matches no branch, keeps a scale of 1. Levels 2 and 3 add
        // GetPercentageOfNumber(1f, 20f) and GetPercentageOfNumber(1f, 50f) respectively.
        var finalScale = 1f;

        if (_currentLevel == 1)
        {
            finalScale = 1f;
        }
        if (_currentLevel == 2)
        {
            finalScale = 1f + UnityHelper.GetPercentageOfNumber(1f, 20f);
        }
        if (_currentLevel == 3)
        {
            finalScale = 1f + UnityHelper.GetPercentageOfNumber(1f, 50f);
        }

        var backgroundGameObject = _effectGameObject.transform.FindChild("Background");
        var backgroundSprite = backgroundGameObject.GetComponent<SpriteRenderer>();

        var foregroundGameObject = _effectGameObject.transform.FindChild("Foreground");
        var foregroundSprite = foregroundGameObject.GetComponent<SpriteRenderer>();

        // The background is set fully opaque before it fades, so each reuse of the pooled beam
        // starts visible.
        backgroundSprite.color = new Color(1f, 1f, 1f, 1f);

        var sequence = DOTween.Sequence();
        sequence.Append(foregroundSprite.transform.DOScaleX(finalScale, 0.3f));
        sequence.Join(backgroundSprite.DOFade(0f, 0.2f));
        // Join makes the fade run alongside the widening. The interval follows the 0.3-second
        // scale tween, so the callback fires about 0.5 seconds after the intro.
        sequence.AppendInterval(0.2f);
        sequence.AppendCallback(() =>
        {
            Reg.Instance.GameCutscene = false;
            // The collision runs before the effect is deactivated, while the foreground is at its
            // final width.
            foregroundSprite.GetComponent<DestroyBlocksThinker>().RunCollision();
            _effectGameObject.gameObject.SetActive(false);
            Messenger.Broadcast(Messages.CharacterAbility_OnFinish.ToString(), new GenericMessage());
        });

        // The tutorial step is tried one second after finish, once the beam is already hidden.
        sequence.AppendInterval(1f);
        sequence.AppendCallback(() =>
        {
            TutorialManager.Instance.TryEndTutorialStep(8);
        });
    }

    #endregion
}
