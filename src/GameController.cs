/*
 * Shows the level-failed panel when LevelFailed is called.
 */
using System;
using UnityEngine;

[Serializable]
public class GameController : MonoBehaviour
{
	public GameObject levelFailedPanel;
	public virtual void  LevelFailed ()
	{
		levelFailedPanel.SetActive (true);
	}
}
