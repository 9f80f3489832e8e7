using System;
using UnityEngine;

[Serializable]
public class pedalControls : MonoBehaviour
{
	public biker_logic_mecanim biker;
	public Rigidbody bike;
	public float jumpForce = 100f;
	public virtual void  Jump ()
	{
		// The rider's bunny hop, and the bike pushed up.
		biker.PlayA ("bannyhope");
		bike.AddForce (Vector3.up * jumpForce);
	}
}
