/*
 * Base for character abilities. OnEnable subscribes three handlers to the ability start,
 * intro-completed and finish messages, and OnDisable removes the same three, so the two calls must
 * stay paired. Because the handlers are virtual, the subscribed delegates reach the subclass
 * overrides. Start shows the fever panel and sets _abilityActivated, and finish clears it.
 */
using Constants;
using UnityEngine;

public class BaseAbilityScript
{
    #region Variables

    protected int _currentLevel;
    protected bool _abilityActivated;

    #endregion

    #region Constructors

    protected BaseAbilityScript()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Subclasses read _currentLevel in their overrides after calling this. SetAbilityLevel
    /// therefore has to run before OnEnable, or the field stays 0 and matches no level branch.
    /// </summary>
    public virtual void OnEnable()
    {
        Messenger.AddListener<GenericMessage>(Messages.CharacterAbility_OnStart.ToString(), this.OnAbilityStart);
        Messenger.AddListener<GenericMessage>(Messages.CharacterAbility_OnIntroCompleted.ToString(), this.OnIntroCompleted);
        Messenger.AddListener<GenericMessage>(Messages.CharacterAbility_OnFinish.ToString(), this.OnAbilityFinish);
    }

    public virtual void OnDisable()
    {
        Messenger.RemoveListener<GenericMessage>(Messages.CharacterAbility_OnStart.ToString(), this.OnAbilityStart);
        Messenger.RemoveListener<GenericMessage>(Messages.CharacterAbility_OnIntroCompleted.ToString(), this.OnIntroCompleted);
        Messenger.RemoveListener<GenericMessage>(Messages.CharacterAbility_OnFinish.ToString(), this.OnAbilityFinish);
    }

    public virtual void OnAbilityStart(GenericMessage message)
    {
        InterfaceManager.Instance.EnableFeverModePanel();
        _abilityActivated = true;
    }

    public virtual void OnIntroCompleted(GenericMessage message)
    {
    }

    public virtual void OnAbilityFinish(GenericMessage message)
    {
        _abilityActivated = false;
    }

    #endregion

    #region Event Delegates

    /// <summary>
    /// Maps the character level to an ability level from 1 to 3: below 10 gives 1, 10 to 19 gives
    /// 2, and 20 and up gives 3. For example, 15 gives 2 and a negative value gives 1.
    /// </summary>
    public void SetAbilityLevel(int characterLevel)
    {
        if (characterLevel < 10)
        {
            _currentLevel = 1;
        }
        if (characterLevel >= 10 && characterLevel < 20)
        {
            _currentLevel = 2;
        }
        if (characterLevel >= 20)
        {
            _currentLevel = 3;
        }
    }

    #endregion
}
