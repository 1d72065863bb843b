/*
 * Empty MonoBehaviour: its Start and Update methods contain no code.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class Button_IconOptions : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
