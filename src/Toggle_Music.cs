/*
 * Shows the saved music setting on the toggle at start and broadcasts each change as a
 * music-toggled message carrying the new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggle_Music : MonoBehaviour
{
    public Toggle ToggleElement;

    // Use this for initialization
    private void Start()
    {
        ToggleElement.isOn = Reg.Instance.MusicEnabled;
    }

	public void ToggleMusic(bool enabled)
	{
		Messenger.Broadcast(Constants.Messages.Interface_MusicToggled.ToString(), new GenericMessage(){ BoolValue = enabled});
	}
}
