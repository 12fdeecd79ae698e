/*
 * Deactivates its object at start if at least gun guns are unlocked.
 */
using UnityEngine;

public class DisableIfGun : MonoBehaviour {

	public int gun;

	private void Start () {
		if (Shooter.unlockedGuns >= gun) {
			gameObject.SetActive (false);
		}
	}
}
