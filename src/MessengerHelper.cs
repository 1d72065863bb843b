/*
 * Keeps its GameObject alive across scene loads; it has no other behaviour.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}
}
