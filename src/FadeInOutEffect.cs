using DG.Tweening;
using UnityEngine;
using System.Runtime.InteropServices.ComTypes;

public class FadeInOutEffect : MonoBehaviour
{
    public bool Enabled;
    public float FadeDuration;
    public float FadeFromAlpha;
    public float FadeToAlpha;

    private void OnEnable()
    {
        // When enabled, nothing happens yet because the branch is empty.
        if (Enabled)
        {

        }
    }
}
