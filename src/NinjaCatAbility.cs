/*
 * Shows a level-scaled attack effect at x 0, y 0 whose DestroyBlocksThinker holds the balls it
 * touches instead of passing them on. After one second it hands over only the regular held balls.
 * After another 0.3 s it sends a finger release, hides the effect and ends the ability.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;

public class NinjaCatAbility : BaseAbilityScript
{
    #region Fields
    #endregion

    #region Ctor

    public NinjaCatAbility()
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
        // 1.2 covers level 1 and any level other than 2 or 3.
        var currentScale = 1.2f;

        if (_currentLevel == 2)
        {
            currentScale = 1 + UnityHelper.GetPercentageOfNumber(1, 20);

        }

        else if (_currentLevel == 3)
        {
            currentScale = 1 + UnityHelper.GetPercentageOfNumber(1, 50);
        }

        MasterAudio.PlaySound("character_ability_biteAttack");
        var effect = ObjectPooler.Instance.GetPooledObject("Effect_Ability_NinjaAttack");
        effect.transform.position = new UnityEngine.Vector3(0, 0, 1);
        effect.transform.localScale = new UnityEngine.Vector3(currentScale, currentScale, 1);
        var thinker = effect.gameObject.GetComponent<DestroyBlocksThinker>();
        // Cleared before the sequence activates the effect, so every entering ball goes to the
        // held list.
        thinker.AutoTrackBalls = false;

        var abilitySequence = DOTween.Sequence();
        // The first callback runs at once, and the whole run takes 1.3 s.
        abilitySequence.AppendCallback(() =>
        {
            effect.gameObject.SetActive(true);

        });
        abilitySequence.AppendInterval(1f);
        abilitySequence.AppendCallback(() =>
        {
            // Passing true skips the held Egg, EggSmall and large balls.
            thinker.SimulateFingerDragging(true);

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
