/*
 * Drives one falling star. On enable it moves linearly over 6 s to y -8 and a random x from -9 to
 * 0. It explodes when the player taps it or when it enters a BallContainer trigger. An explosion
 * kills each interactable GameBall within its radius, reports the count with
 * Balls_Line_Destroyed_Started and deactivates the star for reuse. A tap uses the radius from
 * SetExplosionSize; contact uses the fixed 0.32 and adds a break effect.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class StarThinker : UnityEngine.MonoBehaviour
{
    #region Fields

    private UnityEngine.Camera _mainCamera;
    private Sequence _moveSequence;
    private float _explosionSize;

    #endregion

    #region Monobehaviour

    private void OnEnable()
    {
        _mainCamera = UnityEngine.GameObject.FindWithTag("MainCamera").GetComponent<UnityEngine.Camera>();
        _moveSequence = DOTween.Sequence();
        // The two-argument Vector3 puts the target at z 0.
        _moveSequence.Append(transform.DOMove(new Vector3(UnityEngine.Random.Range(-9f, 0f), -8f), 6f));
        _moveSequence.SetEase(Ease.Linear);
        _moveSequence.Play();
    }

    private void OnDisable()
    {
        _moveSequence.Kill();
    }

    private void Update()
    {
        // Only the Began phase of the first touch counts, and the lookup uses Input.mousePosition
        // for both mouse and touch.
        if (UnityEngine.Input.GetMouseButtonDown(0) || (UnityEngine.Input.touchCount > 0 &&
                                                        UnityEngine.Input.GetTouch(0).phase == UnityEngine.TouchPhase.Began))
        {
            var foundEntity = UnityHelper.FindEntityRayCastNonAlloc(_mainCamera.ScreenToWorldPoint(UnityEngine.Input.mousePosition),
                UnityEngine.Vector2.zero,
                100, "Default", "AbilityBall");

            if (foundEntity != null)
            {
                if (foundEntity.CompareTag("AbilityBall"))
                {
                    // Comparing instance IDs means only the tapped star explodes, not every star
                    // running this Update.
                    if (foundEntity.GetInstanceID() == gameObject.GetInstanceID())
                    {
                        TriggerExplosion(true);
                    }
                }
            }
        }
    }

    private void TriggerExplosion(bool isLargeExplosion)
    {
        var explosionSize = 0.32f; //0.32 is the 1 star version, when the ability is smaller the explosion is bigger
        if (isLargeExplosion)
            explosionSize = _explosionSize;


        // The mask is built from the layer index, so only colliders on the Default layer are
        // tested.
        var colliders = UnityEngine.Physics2D.OverlapCircleAll(transform.position, explosionSize,
    (1 << LayerMask.NameToLayer("Default")));

        var destroyedBalls = 0;
        foreach (var c in colliders)
        {
            if (c.CompareTag("GameBall"))
            {
                var trackedBallScript = c.GetComponent<GameBall>();

                // Balls that are already non-interactable are neither killed nor counted.
                if (trackedBallScript.IsInteractable())
                {
                    trackedBallScript.SetBallKilled();
                    destroyedBalls++;
                }
                //Add 1 to the counter
            }
        }

        if (!isLargeExplosion)
        {
            //Break effect
            var abilityEffect = ObjectPooler.Instance.GetPooledObject("Effect_Ball_Destroyed");
            abilityEffect.transform.position = transform.position;
            abilityEffect.gameObject.SetActive(true);
        }

        //Messenger
        Messenger.Broadcast(Constants.Messages.Balls_Line_Destroyed_Started.ToString(), new BallLineDestroyedMessage()
        {
            NumberBallsDestroyed = destroyedBalls,
            LastBallDestroyedPosition = transform.position,
            WasDestroyedByAbility = true

        });

        //Recycle
        _moveSequence.Kill();
        // The sequence is killed before deactivation so the pooled star stops moving.
        gameObject.SetActive(false);

    }

    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (other.tag == "BallContainer")
        {
            TriggerExplosion(false);
        }
    }
    #endregion

    #region Public
    /// <summary>
    /// Sets the explosion radius used for taps.
    /// </summary>
    public void SetExplosionSize(float size)
    {
        // If this is never set, the value stays 0 and a tap uses a zero radius.
        _explosionSize = size;
    }
    #endregion
}
