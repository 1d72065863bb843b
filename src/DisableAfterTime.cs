using UnityEngine;
using DG.Tweening;

public class DisableAfterTime : MonoBehaviour
{
    public float Timeout;

    private Sequence _deactivateSequence;

    /// <summary>
    /// Every enable starts a new countdown, so pooled objects hide again after Timeout seconds.
    /// </summary>
    private void OnEnable()
    {
        var deactivateSequence = DOTween.Sequence();
        _deactivateSequence = deactivateSequence;
        deactivateSequence.AppendInterval(Timeout);
        deactivateSequence.AppendCallback(() =>
        {
            gameObject.SetActive(false);
        });
        deactivateSequence.Play();
    }

    /// <summary>
    /// A countdown left from an earlier enable would hide the object early once it is reused.
    /// </summary>
    private void OnDisable()
    {
        _deactivateSequence.Kill();
    }
}
