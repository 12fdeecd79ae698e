/*
 * Plays the hunter cutscene as one coroutine. The hunter runs left to stop near the player, says
 * lines, hands over an item at one line and runs off at another. The player's sprite, facing and
 * animation are controlled throughout. When it ends, gun 2 is unlocked, the GUI and music are
 * restored, the listed objects are switched on and the hunter object is turned off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScenarioHunter : MonoBehaviour {

	public Sprite[] sprHunter, sprBarbara;
	public string[] lines;
	public int giveAtLine, runAtLine;
	public GameObject[] activates;
	public float runSpeed = 5.0f;
	private bool passed;
	public int skipIfCheckPointLoaded = -1;

	public AudioClip startMusic, endMusic;

	private void Start() {
		// Once the saved checkpoint reaches skipIfCheckPointLoaded, the scene is skipped. A value
		// of -1 never skips.
		if (this.skipIfCheckPointLoaded >= 0 && Globals.lastCheckPoint >= this.skipIfCheckPointLoaded) {
			this.gameObject.SetActive(false);
		} else {
			StartCoroutine("Progress");
		}
	}

	private IEnumerator Progress() {
		Music.FadeToClip(this.startMusic);
		Globals.ToggleGUI(false, false);
		Globals.ToggleCutscene(true);
		Globals.me.cutsceneArrow.SetActive(false);


		SpriteRenderer spr = this.GetComponent<SpriteRenderer>();
		PropAnim[] anims = this.GetComponents<PropAnim>();

		CamFollow.me.follow.Add(this.transform);

		Platformer2D bp = Platformer2D.list[0];
		Transform btr = bp.transform;
		SpriteRenderer bspr = btr.GetComponent<SpriteRenderer>();

		bspr.sprite = this.sprBarbara[0];

		btr.GetComponent<PlayerAnim>().enabled = false;


		Body2D body = this.GetComponent<Body2D>();
		body.targetVelocity = -this.runSpeed;

		// The hunter runs left until it is within 2 units to the right of the player.
		while (this.transform.position.x > btr.position.x + 2.0f) {
			yield return null;
		}

		body.targetVelocity = 0.0f;
		// anims[0] is the running animation and anims[1] is the one used when leaving, so at least
		// two PropAnim components are needed.
		anims[0].enabled = false;

		spr.sprite = this.sprHunter[0];

		for (int i = 0; i < this.lines.Length; i++) {
			SpeechBubble.me.Say(this.lines[i], this.transform);

			if (i == this.giveAtLine) {
				spr.sprite = this.sprHunter[1];
			}

			if (i == this.runAtLine) {
				body.targetVelocity = -this.runSpeed;
				anims[1].enabled = true;

				bspr.sprite = this.sprBarbara[1];
			}

			// The position checks run only inside this wait, so they apply only while a line is on
			// screen after runAtLine. Past the camera's left limit the hunter stops and is hidden.
			while (true) {
				if (body.targetVelocity < 0.0f) {
					if (this.transform.position.x < CamFollow.me.lumitDL.position.x) {
						body.targetVelocity = 0.0f;
						spr.enabled = false;
					}
					if (!this.passed && this.transform.position.x < btr.position.x) {
						Vector3 s = btr.localScale;
						// Once the hunter runs past, the player turns to face left, and
						// flipToFaceLeft chooses the scale sign.
						if (bp.flipToFaceLeft) {
							s.x = -1.0f;
						} else {
							s.x = 1.0f;
						}
						btr.localScale = s;

						CamFollow.me.follow.Remove(this.transform);
						this.passed = true;
					}
				}

				if (SpeechBubble.WaitFor()) {
					break;
				}

				yield return null;
			}
		}

		Globals.me.cutsceneArrow.SetActive(false);

		yield return new WaitForSeconds(1.0f);
		bspr.sprite = this.sprBarbara[2];

		yield return new WaitForSeconds(0.75f);
		SpeechBubble.me.Say("Cool.", btr);

		while (true) {
			if (SpeechBubble.WaitFor()) {
				break;
			}
			yield return null;
		}

		btr.GetComponent<PlayerAnim>().enabled = true;
		// Gives and unlocks gun 2 after the player's final line.
		btr.GetComponent<Shooter>().gun = 2;
		Shooter.unlockedGuns = 2;

		Globals.me.cutsceneArrow.SetActive(false);
		Globals.ToggleGUI(true, false);
		Globals.ToggleCutscene(false);

		Music.FadeToClip(this.endMusic);



		if (SpeechBubble.me) {
			SpeechBubble.me.gameObject.SetActive(false);
		}
		for (int i = 0; i < this.activates.Length; i++) {
			if (this.activates[i]) {
				this.activates[i].SetActive(true);
			}
		}

		// Removes the hunter from the camera's follow targets before the object is turned off.
		CamFollow.me.follow.Remove(this.transform);
		this.gameObject.SetActive(false);

	}
	

}
