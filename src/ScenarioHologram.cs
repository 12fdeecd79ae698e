/*
 * Times a hologram scene. At start it can fade in music and either shows or collapses every listed
 * hologram. After duration seconds it enables RunOnCompletion and turns itself off. It hides the
 * GUI as a cutscene only when duration is positive.
 */
using UnityEngine;

public class ScenarioHologram : MonoBehaviour {

	public float duration;
	private float timer;

	public Hologram[] holograms;
	public bool setEnabled;

	public AudioClip startMusic;

	public MonoBehaviour[] RunOnCompletion;
	public bool isCutscene = true;

	private void Start() {
		if (this.startMusic) {
			Music.FadeToClip(this.startMusic);
		}

		for (int i = 0; i < this.holograms.Length; i++) {
			if (this.setEnabled) {
				this.holograms[i].gameObject.SetActive(true);
			} else {
				this.holograms[i].Collapse();
			}
		}

		// A duration of 0 or less passes the timer check on the first unpaused frame, so no
		// cutscene GUI is toggled.
		if (this.duration > 0.0f && this.isCutscene) {
			Globals.ToggleGUI(false, false);
			Globals.me.cutsceneArrow.SetActive(false);
			Globals.ToggleCutscene(true);
		}
	}

	private void OnDisable() {
		this.timer = 0.0f;

		if (this.duration > 0.0f && this.isCutscene) {
			Globals.ToggleGUI(true, false);
			Globals.ToggleCutscene(false);
		}
	}

	private void Update() {
		if (Globals.paused) {
			return;
		}

		this.timer += Time.deltaTime;

		// The timer stops while the game is paused.
		if (this.timer > this.duration) {
			for (int i = 0; i < this.RunOnCompletion.Length; i++) {
				if (this.RunOnCompletion[i]) {
					this.RunOnCompletion[i].enabled = true;
				}
			}

			this.enabled = false;
		}
	}

}
