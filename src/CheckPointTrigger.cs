/*
 * Records its index as the latest checkpoint on any trigger entry, unless it is unset (-1) or
 * lower than the current one.
 */
using UnityEngine;

public class CheckPointTrigger : MonoBehaviour {

	[HideInInspector]
	public int index = -1;

	private void OnTriggerEnter2D (Collider2D collision) {
		if (index < 0) { return; }
		if (index < Globals.lastCheckPoint) { return; }
		Globals.lastCheckPoint = index;
	}
}
