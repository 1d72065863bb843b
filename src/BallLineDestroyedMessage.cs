/*
 * Message payload describing a destroyed ball line; the ability button ignores events flagged as
 * simulated touches.
 */
using UnityEngine;

public class BallLineDestroyedMessage
{	
	public int NumberBallsDestroyed { get; set; } 
	public GameObject Origin { get; set; } 
	public bool WasDestroyedByAbility { get; set; } 
	public Vector2 LastBallDestroyedPosition { get; set; } 
	public bool WasSimulatedTouchEvent { get; set; }
}
