using System;
using UnityEngine;

[Serializable]
public class bicycle_code : MonoBehaviour
{
	// Speed in km/h, rounded to one decimal as the rider computes it.
	public static float bikeSpeed;
	public static bool isReverseOn;
	public bool crashed;
	private controlHub outsideControls;
	public virtual void  Start ()
	{
		outsideControls = (controlHub)(GameObject.Find ("gameScenario").GetComponent (typeof(controlHub)));
	}
	
	public virtual void  Update ()
	{
		bikeSpeed = Mathf.Round (GetComponent<Rigidbody> ().velocity.magnitude * 3.6f * 10) * 0.1f;
		isReverseOn = outsideControls.Vertical < 0 && bikeSpeed <= 5;
		// The bike has fallen once its roll is more than 60° from upright.
		float roll = transform.localEulerAngles.z;
		if (roll > 60 && roll < 300)
			crashed = true;
		// Restart stands the bike upright on its heading.
		if (outsideControls.restartBike) {
			crashed = false;
			transform.localEulerAngles = new Vector3 (0, transform.localEulerAngles.y, 0);
		}
	}
}
