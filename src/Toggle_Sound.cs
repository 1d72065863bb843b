/*
 * Shows the saved sound setting on the toggle at start and broadcasts each change as a
 * sound-toggled message carrying the new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggle_Sound : MonoBehaviour
{
    public Toggle ToggleElement;

    // Use this for initialization
    private void Start()
    {
        ToggleElement.isOn = Reg.Instance.SoundEnabled;
    }

	public void ToggleAudio(bool enabled)
	{
		Messenger.Broadcast(Constants.Messages.Interface_SoundToggled.ToString(), new GenericMessage(){ BoolValue = enabled});
	}
}
