using UnityEngine;
using DG.Tweening;

public class TweenRotateSprite : MonoBehaviour
{	
	public float Duration;

	private Tween _rotateTween;

	private void OnEnable()
    {
	    // Adds a full turn on local Z every Duration seconds, at constant speed, with endless
	    // loops (-1).
	    _rotateTween = transform.DORotate(new Vector3(0.0f, 0.0f, 360.0f), Duration, RotateMode.LocalAxisAdd).
		SetEase(Ease.Linear).SetLoops(-1).Play();
	}

	private void OnDisable()
	{
		// The next enable starts a new turn, and a destroyed object keeps none.
		_rotateTween.Kill();
	}
}
