using UnityEngine;
using DG.Tweening;

public class TweenRotateSprite : MonoBehaviour
{	
	public float Duration;

	private void OnEnable()
    {
	    // Adds a full turn on local Z every Duration seconds, at constant speed, with endless
	    // loops (-1).
	    transform.DORotate(new Vector3(0.0f, 0.0f, 360.0f), Duration, RotateMode.LocalAxisAdd).
		SetEase(Ease.Linear).SetLoops(-1).Play();
	}
}
