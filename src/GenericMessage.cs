/*
 * General Messenger payload; point updates, for example, carry points in IntValue and a no-points
 * flag in BoolValue.
 */
using UnityEngine;

public class GenericMessage
{	
	public GameObject Origin { get; set; } 
	public string StringValue { get; set; } 
	public int IntValue { get; set; } 
	public float FloatValue { get; set; } 
	public bool BoolValue { get; set; } 
	public Vector2 Vector2Value { get; set; } 
}
