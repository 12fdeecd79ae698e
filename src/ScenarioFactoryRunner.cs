/*
 * Starts the factory scene, either by turning its object on or by starting its wipe. It waits
 * until the wipe has ended plus extraDuration, then enables the next scripted steps and turns
 * itself off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioFactoryRunner : MonoBehaviour {

	public float extraDuration;
	private float timer;
	public ScenarioFactory factory;

	public MonoBehaviour[] RunOnCompletion;
	public bool isCutscene = true;

	private void Start() {
		if (!this.factory.gameObject.activeSelf) {
			this.factory.gameObject.SetActive(true);
		} else {
			// Setting transProgress to 1 starts the factory's wipe toward its next peak action.
			this.factory.transProgress = 1;
		}

		if (this.isCutscene) {
			Globals.ToggleGUI(false, false);
			Globals.me.cutsceneArrow.SetActive(false);
			Globals.ToggleCutscene(true);
		}
	}

	private void OnDisable() {
		this.timer = 0.0f;

		if (this.isCutscene) {
			Globals.ToggleGUI(true, false);
			Globals.ToggleCutscene(false);
		}
	}

	private void Update() {
		if (Globals.paused) {
			return;
		}

		// The countdown does not start until the factory's wipe is fully finished.
		if (this.factory.transProgress != 0.0f) {
			return;
		}

		this.timer += Time.deltaTime;

		if (this.timer > this.extraDuration) {
			for (int i = 0; i < this.RunOnCompletion.Length; i++) {
				if (this.RunOnCompletion[i]) {
					this.RunOnCompletion[i].enabled = true;
				}
			}

			this.enabled = false;
		}
	}

}
