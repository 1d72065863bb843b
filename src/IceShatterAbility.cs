/*
 * Freezes the game clock for the fever. The level sets the fever length to 4, 5 or 6. Intro
 * completion broadcasts the freeze start, stops the clock and ends the cutscene. Ability finish
 * broadcasts the freeze end and restarts the clock.
 */
using Constants;
using DarkTonic.MasterAudio;

public class IceShatterAbility : BaseAbilityScript
{
    public IceShatterAbility()
    {
    }

    public override void OnEnable()
    {
        base.OnEnable();

        if (_currentLevel == 1)
        {
            Reg.Instance.FeverModeLength = 4;
        }
        else if (_currentLevel == 2)
        {
            Reg.Instance.FeverModeLength = 5;
        }
        else if (_currentLevel == 3)
        {
            Reg.Instance.FeverModeLength = 6;
        }
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);

        MasterAudio.PlaySound("character_ability_freezeClock");
        Messenger.Broadcast(Messages.LevelAbility_TimeFrozen_OnStart.ToString(), new GenericMessage());
        // The clock stays off from here until OnAbilityFinish turns it back on.
        Reg.Instance.GameClockEnabled = false;
        Reg.Instance.GameCutscene = false;
    }

    public override void OnAbilityFinish(GenericMessage message)
    {
        base.OnAbilityFinish(message);
        Messenger.Broadcast(Messages.LevelAbility_TimeFrozen_OnFinish.ToString(), new GenericMessage());
        Reg.Instance.GameClockEnabled = true;
    }
}
