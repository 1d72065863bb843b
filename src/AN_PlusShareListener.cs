/*
 * Turns a string result into an AN_PlusShareResult and passes it to the one callback attached
 * last.
 */
using UnityEngine;

public class AN_PlusShareListener : MonoBehaviour {

    public void AttachBuilderCallback(PlusShareCallback callback) {
        builderCallback = callback;
    }
	
	private void OnPlusShareCallback(string res) {
        // bool.Parse accepts only "true" or "false", ignoring case and surrounding whitespace, and
        // throws otherwise.
        var r =  new AN_PlusShareResult(bool.Parse(res));
		builderCallback(r);
	}

	public delegate void PlusShareCallback(AN_PlusShareResult result);

    private PlusShareCallback builderCallback = (result) => { };
}
