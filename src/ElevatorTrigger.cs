/*
 * On any trigger entry, calls the elevator's Trigger with the set delay, and plays its sound only
 * if the call is accepted.
 */
using UnityEngine;

public class ElevatorTrigger : MonoBehaviour {

	public Elevator elevator;
	public float delay;

	private AudioSource au;
	
	void Start () {
		au = GetComponent<AudioSource> ();
	}

	private void OnTriggerEnter2D (Collider2D collision) {
		if (elevator.Trigger (delay)) {
			if (au) { au.Play (); }
		}
	}
}
