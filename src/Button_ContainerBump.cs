/*
 * Bumps the ball container: pushes interactable balls lying below the spawner with an explosion
 * force, then blocks repeat bumps for two seconds.
 */
using UnityEngine;
using DG.Tweening;

public class Button_ContainerBump : MonoBehaviour
{
	public Transform BallSpawner;
	private bool _onCooldown;
	
	public void ButtonBumpContainer()
	{
		if ( !_onCooldown )
		{
			_onCooldown = true;
			
			var balls = GameObject.FindGameObjectsWithTag("GameBall");
			foreach (var ball in balls)
			{
				var ballscript = ball.GetComponent<GameBall>();
				if (ballscript.IsInteractable(true))
				{
					if (ball.transform.position.y < BallSpawner.transform.position.y)
					{
						var rigidbody2D = ballscript.GetComponent<Rigidbody2D>();
						// The origin sits one unit below each ball and is shifted randomly up to 8
						// units sideways, so each ball gets a different sideways kick.
						rigidbody2D.AddExplosionForce(800, new Vector3(
							Random.Range(ballscript.transform.position.x - 8, ballscript.transform.position.x + 8),
							ballscript.transform.position.y - 1,
							ballscript.transform.position.z), 30);
					}
				}
			}
			
			// A tween callback clears the cooldown flag after the two-second interval.
			var sequence = DOTween.Sequence();
			sequence.AppendInterval(2f);
			sequence.AppendCallback(() => _onCooldown = false);
			sequence.Play();
		}
	}
}
