using UnityEngine;
using DG.Tweening;

public class DisableAfterTime : MonoBehaviour
{
    public float Timeout;

    /// <summary>
    /// Every enable starts a new countdown, so pooled objects hide again after Timeout seconds.
    /// </summary>
    private void OnEnable()
    {
        var deactivateSequence = DOTween.Sequence();
        deactivateSequence.AppendInterval(Timeout);
        deactivateSequence.AppendCallback(() =>
        {
            gameObject.SetActive(false);
        });
        deactivateSequence.Play();
    }
}
