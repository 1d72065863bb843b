/// <summary>
/// When the ability intro completes, shows an effect over the combo panel and adds a level-based
/// amount to the shared combo counter. This either starts a combo or updates the running one. It
/// then broadcasts CharacterAbility_OnFinish at once.
/// </summary>
public class ScrappyCatAbility : BaseAbilityScript
{
    #region Fields

    private int _comboAmountToAdd;

    #endregion

    #region Ctor

    public ScrappyCatAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Monobehaviour
    public override void OnEnable()
    {
        base.OnEnable();

        // Level 1 adds 4, level 2 adds 7 and level 3 adds 10; other levels keep the previous
        // value, which is 0 on the first enable.
        if (_currentLevel == 1)
        {
            _comboAmountToAdd = 4;
        }
        if (_currentLevel == 2)
        {
            _comboAmountToAdd = 7;
        }

        else if (_currentLevel == 3)
        {
            _comboAmountToAdd = 10;
        }
    }

    #endregion

    #region Public

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);

        Reg.Instance.GameCutscene = false;

        var scrappyCatEffect = ObjectPooler.Instance.GetPooledObject("Effect_CharacterAbility_ScrappyCat");
        // The panel sits on the UI canvas, so its position is mapped through the UI camera to a
        // world point for the main camera.
        var worldPosition = UnityHelper.GetWorldPositionFromCanvas(
            UnityEngine.GameObject.FindWithTag("UICamera").GetComponent<UnityEngine.Camera>(), UnityEngine.Camera.main,
            InterfaceManager.Instance.CurrentComboPanel.transform);
        scrappyCatEffect.transform.position = worldPosition;
        scrappyCatEffect.gameObject.SetActive(true);

        //Add Combo
        if (Reg.Instance.CurrentComboCounter == 0)
        {
            //Start the combo
            Reg.Instance.CurrentComboCounter = Reg.Instance.CurrentComboCounter + _comboAmountToAdd;
            // Example at level 2: a counter of 0 becomes 7 with a Started message, and a counter
            // of 3 becomes 10 with an Updated message; both reset the timer to 4.
            Reg.Instance.CurrentComboTimer = 4f;
            Messenger.Broadcast(Constants.Messages.Balls_Combo_Started.ToString(), new GenericMessage());
        }
        else
        {
            //Update the combo
            Reg.Instance.CurrentComboCounter = Reg.Instance.CurrentComboCounter + _comboAmountToAdd;
            Reg.Instance.CurrentComboTimer = 4f;
            Messenger.Broadcast(Constants.Messages.Balls_Combo_Updated.ToString(), new GenericMessage());
        }

        //Messenger
        Messenger.Broadcast(Constants.Messages.CharacterAbility_OnFinish.ToString(), new GenericMessage());
    }
    #endregion
}
