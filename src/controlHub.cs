using System;
using UnityEngine;

[Serializable]
public class controlHub : MonoBehaviour
{
	// The player's input source writes these each frame; the bike and the rider read them.
	public float Horizontal;
	public float Vertical;
	public float HorizontalMassShift;
	public float VerticalMassShift;
	public bool restartBike;
}
