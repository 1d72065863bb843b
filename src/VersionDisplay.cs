/*
 * Shows the application version, prefixed with "v", in the assigned text at Start.
 */
using UnityEngine;

public class VersionDisplay : MonoBehaviour
{
    public TMPro.TextMeshProUGUI CurrentVersionNumber;

    private void Start()
    {
        CurrentVersionNumber.text = "v" + Application.version;
    }
}
