using DG.Tweening;
using UnityEngine;

public class FadeInOutEffect : MonoBehaviour
{
    public bool Enabled;
    public float FadeDuration;
    public float FadeFromAlpha;
    public float FadeToAlpha;

    private void OnEnable()
    {
        // When enabled, the sprite fades from FadeFromAlpha to FadeToAlpha and back, endlessly.
        if (Enabled)
        {
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, FadeFromAlpha);
            sprite.DOFade(FadeToAlpha, FadeDuration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).Play();
        }
    }
}
