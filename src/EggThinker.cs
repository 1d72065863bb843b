/*
 * Turns an interactable GameBall that touches this object into an Egg when RollRandomChance(35)
 * passes, or into Fire otherwise. Half a second later it shows a hit effect here, passes the ball
 * to GameManager.SimulateFingerDragging and hides this object.
 */
using DG.Tweening;

public class EggThinker : UnityEngine.MonoBehaviour
{
    #region Monobehaviour
    private void OnTriggerEnter2D(UnityEngine.Collider2D other)
    {
        if (other.CompareTag("GameBall"))
        {
            var script = other.GetComponent<GameBall>();

            if (script.IsInteractable())
            {
                if (UnityHelper.RollRandomChance(35))
                {
                    script.SetBallType(BallType.Egg);
                }
                else
                {
                    script.SetBallType(BallType.Fire);
                }

                // Each interactable ball that enters during the 0.5 s wait starts its own sequence
                // and its own callback.
                var sequence = DOTween.Sequence();
                sequence.AppendInterval(0.5f);
                sequence.AppendCallback(() =>
                {
                    //Show Effect
                    var abilityEffect = ObjectPooler.Instance.GetPooledObject("Effect_Egg_Hit");
                    abilityEffect.transform.position = transform.position;
                    abilityEffect.gameObject.SetActive(true);

                    GameManager.Instance.SimulateFingerDragging(script);
                    gameObject.SetActive(false);
                });
            }
        }
    }

    #endregion
}
