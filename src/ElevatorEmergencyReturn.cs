/*
 * On any trigger entry, sends its elevator in the default -1 direction, optionally deactivating
 * itself afterward.
 */
using UnityEngine;

public class ElevatorEmergencyReturn : MonoBehaviour {

	public Elevator elevator;
	public bool disableOnTrigger;
	
	private void OnTriggerEnter2D (Collider2D collision) {
		elevator.EmergencyReturn ();
		if (disableOnTrigger) {
			gameObject.SetActive (false);
		}
	}
}
