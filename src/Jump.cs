/*
 * Makes one of three riders jump: Biker_Jump checks green, then yellow, then red, and calls Jump
 * only on the first whose GameObject is active in the hierarchy, doing nothing if none is.
 */
using System;
using UnityEngine;

[Serializable]
public class Jump : MonoBehaviour
{
	public pedalControls Biker_Green;
	public pedalControls Biker_Yellow;
	public pedalControls Biker_Red;
	public void  Start ()
	{
		// Each field must be assigned in the inspector before Start, or this GetComponent call
		// throws.
		Biker_Green = (pedalControls)(Biker_Green.GetComponent (typeof(pedalControls)));
		Biker_Yellow = (pedalControls)(Biker_Yellow.GetComponent (typeof(pedalControls)));
		Biker_Red = (pedalControls)(Biker_Red.GetComponent (typeof(pedalControls)));
	}
	
	public void  Update ()
	{
	}
	public virtual void  Biker_Jump ()
	{
		if (Biker_Green.gameObject.activeInHierarchy) {
			Biker_Green.Jump ();
			Debug.Log (Biker_Green + "Green");				
		} else if (Biker_Yellow.gameObject.activeInHierarchy) {
			Biker_Yellow.Jump ();
			Debug.Log (Biker_Yellow + "Yellow");
		} else if (Biker_Red.gameObject.activeInHierarchy) {
			Biker_Red.Jump ();
			Debug.Log (Biker_Red + "Red");
		}
	}
}
