/*
 * Runs one configurable scripted step. On its first unpaused Update it switches the listed objects
 * on or off, and it restores them when its timer ends. While the timer runs, it can publish static
 * flags that steer the player and move a transform at a fixed velocity. Either effect can end
 * early when its target crosses a given x. When all configured crossings have happened, the timer
 * is cut short. The step then either chains straight to RunOnCompletion or waits for the continue
 * key. OnDisable resets the state so the step can run again if it is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioHC : MonoBehaviour {

	/// <summary>
	/// These flags are static and shared by every instance. They are only written here, for code
	/// that drives the player.
	/// </summary>
	public static bool PlayerManipulation;
	public static float PlayerManipulationDir;

	public GameObject[] activates, deactivates, toggles;
	public float duration;
	private float timer;
	private bool activated;

	public bool askForContinue;
	private bool canContinue;

	public bool manipulatePlayer;
	public float directionPlayer, untilPlayerPassesX;

	public Transform manipulateTransform;
	public Vector3 velocityTransform;
	public float untilTransformPassesX;
	private float xPrevPlayer, xPrevTransform;
	public bool transformLocal, transformReturnOnEnd;
	private Vector3 transformInitPos;

	public MonoBehaviour[] RunOnCompletion;
	public bool isCutscene = true;

	/// <summary>
	/// Runs once per activation. It stores the starting x values for the crossing checks and the
	/// start position used when the transform is returned.
	/// </summary>
	void EnableMe() {
		this.activated = true;

		for (int i = 0; i < this.activates.Length; i++) {
			if (this.activates[i]) {
				this.activates[i].SetActive(true);
			}
		}
		for (int i = 0; i < this.deactivates.Length; i++) {
			if (this.deactivates[i]) {
				this.deactivates[i].SetActive(false);
			}
		}
		for (int i = 0; i < this.toggles.Length; i++) {
			if (this.toggles[i]) {
				this.toggles[i].SetActive(!this.toggles[i].activeSelf);
			}
		}

		if (this.manipulatePlayer) {
			this.xPrevPlayer = Platformer2D.list[0].transform.position.x;
		}
		if (this.manipulateTransform) {
			this.xPrevTransform = this.manipulateTransform.position.x;
			if (this.transformLocal) {
				this.transformInitPos = this.manipulateTransform.localPosition;
			} else {
				this.transformInitPos = this.manipulateTransform.position;
			}
		}

		if (this.duration > 0.0f && this.isCutscene) {
			Globals.ToggleGUI(false, false);
			Globals.me.cutsceneArrow.SetActive(false);
			Globals.ToggleCutscene(true);
		}
	}

	/// <summary>
	/// Resetting activated makes EnableMe run again if this component is re-enabled.
	/// PlayerManipulation is cleared only when this step set it.
	/// </summary>
	private void OnDisable() {
		this.activated = false;
		this.timer = 0.0f;
		this.canContinue = false;
		if (this.manipulatePlayer) {
			PlayerManipulation = false;
		}

		if (this.duration > 0.0f && this.isCutscene) {
			Globals.ToggleGUI(true, false);
			Globals.ToggleCutscene(false);
		}
	}

	/// <summary>
	/// This is called every frame after the timer ends. With askForContinue it only shows the arrow
	/// and waits. Without it, it restores the transform, chains and disables itself at once.
	/// </summary>
	void PrepareContinue() {
		if (this.askForContinue) {
			Globals.me.cutsceneArrow.SetActive(true);
			this.canContinue = true;
		} else {
			if (this.transformReturnOnEnd) {
				if (this.transformLocal) {
					this.manipulateTransform.localPosition = this.transformInitPos;
				} else {
					this.manipulateTransform.position = this.transformInitPos;
				}
			}

			for (int i = 0; i < this.RunOnCompletion.Length; i++) {
				if (this.RunOnCompletion[i]) {
					this.RunOnCompletion[i].enabled = true;
				}
			}

			this.enabled = false;
		}
	}

	private void Update() {
		if (Globals.paused) {
			return;
		}

		// EnableMe runs here rather than in Start so each re-enable repeats it.
		if (!this.activated) {
			EnableMe();
		}

		if (this.duration > 0.0f) {
			this.timer += Time.deltaTime;

			if (this.timer > this.duration) {
				PlayerManipulation = false;
				PrepareContinue();
			} else {

				bool allowDrags = false;

				PlayerManipulation = this.manipulatePlayer;
				PlayerManipulationDir = this.directionPlayer;

				// A crossing is a change in the sign of (x - target). With target 10, prev 8 gives
				// -1 and now 10.3 gives +1, so the player has crossed. A target of 0 turns the
				// check off, so x = 0 can't be a target.
				if (this.untilPlayerPassesX != 0.0f) {
					Transform player = Platformer2D.list[0].transform;
					if (Mathf.Sign(player.position.x - this.untilPlayerPassesX) != Mathf.Sign(this.xPrevPlayer - this.untilPlayerPassesX)) {
						PlayerManipulation = false;
					} else {
						this.xPrevPlayer = player.position.x;
						allowDrags = true;
					}
				}

				if (this.manipulateTransform) {
					bool keepMoving = true;
					if (this.untilTransformPassesX != 0.0f) {
						if (Mathf.Sign(this.manipulateTransform.position.x - this.untilTransformPassesX) != Mathf.Sign(this.xPrevTransform - this.untilTransformPassesX)) {
							keepMoving = false;
						} else {
							this.xPrevTransform = this.manipulateTransform.position.x;
							allowDrags = true;
						}
					}

					if (keepMoving) {
						if (this.transformLocal) {
							this.manipulateTransform.localPosition += this.velocityTransform * Time.deltaTime;
						} else {
							this.manipulateTransform.position += this.velocityTransform * Time.deltaTime;
						}
					}
				}

				// allowDrags is true only while some configured crossing is still pending. When
				// all have happened, the timer jumps to duration and the next frame finishes the
				// step.
				if ((this.untilPlayerPassesX != 0.0f || this.untilTransformPassesX != 0.0f) && !allowDrags) {
					this.timer = this.duration; // bypass this just-in-case
				}
			}
		} else {
			// With no duration, the step finishes or asks to continue on its first frame.
			PrepareContinue();
		}

		// canContinue is set only by PrepareContinue with askForContinue, so this key check
		// applies only to that mode.
		if (this.canContinue && SpeechBubble.GetKeyContinue()) {
			if (this.transformReturnOnEnd) {
				if (this.transformLocal) {
					this.manipulateTransform.localPosition = this.transformInitPos;
				} else {
					this.manipulateTransform.position = this.transformInitPos;
				}
			}


			Globals.me.cutsceneArrow.SetActive(false);

			for (int i = 0; i < this.RunOnCompletion.Length; i++) {
				if (this.RunOnCompletion[i]) {
					this.RunOnCompletion[i].enabled = true;
				}
			}

			this.enabled = false;
		}
	}

}
