/*
 * After AnimationDelay, and optionally after a one-second turn back to zero, starts an endless
 * rocking rotation. Each loop turns by −RotationDistance, returns to zero, turns by
 * +RotationDistance and returns again.
 */
using UnityEngine;
using DG.Tweening;

public class Tween_RotatePunch : MonoBehaviour
{
	public float AnimationDelay;
	public float RotationDistance;
	public bool RotateToZeroFirst;
    public float RotationDuration;

    private void Start()
    {
        Sequence punchSequence = DOTween.Sequence();
        punchSequence.AppendInterval(AnimationDelay);

        if (RotateToZeroFirst)
	    {
            punchSequence.Append(transform.DORotate(Vector3.zero, 1.0f, RotateMode.Fast));
        }

        punchSequence.AppendCallback(()=> 
        {
            StartRotation();
        });
        punchSequence.Play();
	}

    private void StartRotation()
    {
        Sequence rotatePunchSequence = DOTween.Sequence();
        // With RotationDistance 15, the object turns −15° around z over RotationDuration, returns
        // to 0 in 1 s, turns +15°, then returns to 0, and the loop restarts.
        rotatePunchSequence.Append(transform.DORotate(new Vector3(0.0f, 0.0f, RotationDistance * -1f), RotationDuration, RotateMode.LocalAxisAdd));

        rotatePunchSequence.Append(transform.DORotate(Vector3.zero, 1.0f, RotateMode.Fast));
        rotatePunchSequence.Append(transform.DORotate(new Vector3(0.0f, 0.0f, RotationDistance), RotationDuration, RotateMode.LocalAxisAdd));
        rotatePunchSequence.Append(transform.DORotate(Vector3.zero, 1.0f, RotateMode.Fast));

        // A loop count of −1 repeats forever.
        rotatePunchSequence.SetLoops(-1, LoopType.Restart);
        rotatePunchSequence.Play();
    }
}
