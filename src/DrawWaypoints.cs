/*
 * Draws a yellow sphere of radius 0.5 at this object's position as a Scene-view gizmo.
 */
using System;
using UnityEngine;

[Serializable]
public class DrawWaypoints : MonoBehaviour
{
	public void  OnDrawGizmos ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere (transform.position, .5f);
	}
}
