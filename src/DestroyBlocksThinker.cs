/*
 * Collects GameBall objects that enter this trigger and passes them to
 * GameManager.SimulateFingerDragging. The owning ability then calls RunCollision, which sends
 * SimulateFingerReleased at the origin. With AutoTrackBalls on, each interactable ball that enters
 * is locked and passed on at once. With it off, balls are held in a list until
 * SimulateFingerDragging is called. Callers that want the held mode must clear AutoTrackBalls
 * before the object is activated.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyBlocksThinker : MonoBehaviour
{
    #region ctor properties

    /// <summary>
    /// Read on every trigger enter and exit, so a change while active affects only later contacts.
    /// </summary>
    public bool AutoTrackBalls = true;
    #endregion

    #region Monobehaviour

    private List<GameBall> _objectsHitByThinker;

    void OnEnable()
    {
        // A fresh list on each enable drops any balls held from a previous activation of this
        // pooled object.
        _objectsHitByThinker = new List<GameBall>();
    }
    #endregion

    #region Public

    public void RunCollision()
    {
        GameManager.Instance.SimulateFingerReleased(UnityEngine.Vector2.zero);
    }
    #endregion

    #region Monobehaviour
    private void OnTriggerEnter2D(UnityEngine.Collider2D hitCollider)
    {
        if (hitCollider.CompareTag("GameBall"))
        {
            var ballInstance = hitCollider.GetComponent<GameBall>();

            if (ballInstance.IsInteractable())
            {
                if (AutoTrackBalls)
                {
                    // Locking the ball first stops a repeat enter from passing it on again, since
                    // only interactable balls reach this branch.
                    ballInstance.SetInteractable(false, false);
                    GameManager.Instance.SimulateFingerDragging(ballInstance);
                }
                else
                {
                    //Hold the ball for use later
                    _objectsHitByThinker.Add(ballInstance);
                }
            }
        }
    }

    private void OnTriggerExit2D(UnityEngine.Collider2D hitCollider)
    {
        if (hitCollider.CompareTag("GameBall"))
        {
            var ballInstance = hitCollider.GetComponent<GameBall>();

            // Undoes the lock from OnTriggerEnter2D, and applies to any non-interactable ball that
            // leaves while tracking is on.
            if (!ballInstance.IsInteractable() && AutoTrackBalls)
            {
                ballInstance.SetInteractable(true, true);
                ballInstance.SetBallStateDefault();
                Reg.Instance.CurrentBallsInLine.Remove(ballInstance);
            }
        }
    }

    public void SimulateFingerDragging(bool onlyRegularBalls = false)
    {
        foreach (var ballInstance in _objectsHitByThinker)
        {
            if (onlyRegularBalls)
            {
                var script = ballInstance.GetComponent<GameBall>();

                // With onlyRegularBalls, held Egg, EggSmall and large balls are skipped and every
                // other held ball is passed on.
                if (script.GetBallType() == BallType.Egg || script.GetBallType() == BallType.EggSmall || script.IsLargeBall())
                {
                    continue;
                }
                else
                {
                    GameManager.Instance.SimulateFingerDragging(ballInstance);

                }
            }
            else
            {
                GameManager.Instance.SimulateFingerDragging(ballInstance);
            }
        }
    }
    #endregion
}
