/*
 * Plays a looping factory conveyor scene and a wipe transition that covers it. Five boxes slide
 * left and stop after every workerDist of travel. During each stop the workers play one animation
 * pass and the central boxes advance through their frames. A positive transProgress, set from
 * outside, grows the wipe. At the wipe's peak the scene is shown, the workers are switched to
 * zombies, or the scene is hidden, chosen by how many wipes have run. The wipe then shrinks back.
 * Nothing updates while the game is paused or a global transition is running.
 */
using UnityEngine;

public class ScenarioFactory : MonoBehaviour {

	/// <summary>
	/// moveSpeed is in units per second and negative, so boxes move left. workerDist is both the
	/// gap between boxes and the distance travelled between stops.
	/// </summary>
	public float sceneWidth, moveSpeed = -2.0f, workerDist = 2.5f;
	public int[] boxStartingFrames = new int[5];

	private Vector3 transInitScale;
	public Transform transition;
	public float transProgress, transSpeed;
	private float transPhase;
	public AnimationCurve transCurve;

	private float elapsedDist;
	public Sprite[] sprHuman, sprZombie;
	public Sprite[] sprBox;
	public float animSpeed;
	public SpriteRenderer[] rndrWorker;
	private float timer;

	public Sprite[] sprConveyor;
	public float animSpeedConveyor;
	public SpriteRenderer rndrConveyor;
	private float timerConveyor;


	private Transform[] boxes;
	public SpriteRenderer[] rndrBoxes;
	private float[] boxFrames;
	public GameObject boxBasic;


	public GameObject scene;

	/// <summary>
	/// Cycles 0, 1, 2, 0 and chooses the action taken at each wipe's peak.
	/// </summary>
	private int numTransitions;
	/// <summary>
	/// onHold is true while the belt is stopped and the workers animate. isZombies, once set, makes
	/// the hold animation use sprZombie.
	/// </summary>
	private bool onHold, isZombies;
	
	/// <summary>
	/// Hides the wipe by zeroing its scale and keeps the scale it started with as the full size.
	/// The middle box (index 2) is boxBasic itself, and four clones sit on either side. With
	/// workerDist 2.5, the boxes sit at offsets -5, -2.5, 0, 2.5 and 5. boxStartingFrames must hold
	/// one valid sprBox index per box.
	/// </summary>
	private void Start() {
		this.transInitScale = this.transition.localScale;
		this.transition.localScale = Vector3.zero;
		this.transition.gameObject.SetActive(true);

		this.boxes = new Transform[5];
		this.rndrBoxes = new SpriteRenderer[5];
		this.boxFrames = new float[5];
		Transform trans = this.boxBasic.transform;
		this.boxes[2] = trans;
		Vector3 init = trans.localPosition;
		GameObject go;
		for (int x = 1; x < 3; x++) {
			go = Instantiate(this.boxBasic, trans.parent);
			go.transform.localPosition = init + (Vector3.right * (this.workerDist * x));
			this.boxes[2 + x] = go.transform;

			go = Instantiate(this.boxBasic, trans.parent);
			go.transform.localPosition = init - (Vector3.right * (this.workerDist * x));
			this.boxes[2 -x] = go.transform;
		}

		for (int i = 0; i < this.boxes.Length; i++) {
			this.rndrBoxes[i] = this.boxes[i].GetComponent<SpriteRenderer>();
			this.boxFrames[i] = this.boxStartingFrames[i];
			this.rndrBoxes[i].sprite = this.sprBox[this.boxStartingFrames[i]];
		}
	}

	private void Update() {
		if (Globals.paused) {
			return;
		}

		if (Transitions.inProgress != 0.0f) {
			return;
		}

		if (this.transProgress != 0.0f) {
			Vector3 p = this.transition.localPosition;
			Vector3 s = this.transInitScale;
			// A negative transProgress makes transPhase count back down, so one field drives both
			// growing and shrinking.
			this.transPhase += Time.deltaTime * this.transSpeed * this.transProgress;
			float scale = this.transCurve.Evaluate(Mathf.Clamp01(this.transPhase));
			s.x *= scale;

			// While growing, the wipe's centre moves from -sceneWidth/2 toward 0. While shrinking,
			// it moves from 0 toward +sceneWidth/2. With sceneWidth 10 and scale 0.5, that gives
			// -2.5 going in and +2.5 going out.
			if (this.transProgress > 0.0f) {
				p.x = (scale - 1.0f) * this.sceneWidth * 0.5f;
			} else {
				p.x = (-scale + 1.0f) * this.sceneWidth * 0.5f;
			}

			this.transition.localPosition = p;
			this.transition.localScale = s;

			if (this.transProgress > 0.0f) {
				// At the peak, direction flips and the phase is clamped to 1, so the shrink starts
				// from full size.
				if (this.transPhase > 1.0f) {
					this.transProgress = -1.0f;
					this.transPhase = 1.0f;

					if (this.numTransitions == 0) {
						this.scene.SetActive(true);
					} else if (this.numTransitions == 1) {
						this.isZombies = true;
						// During a hold the worker sprites are set every frame from isZombies, so
						// the sprites are swapped here only when the belt is moving.
						if (!this.onHold) {
							for (int i = 0; i < this.rndrWorker.Length; i++) {
								this.rndrWorker[i].sprite = this.sprZombie[0];
							}
						}
					} else if (this.numTransitions == 2) {
						this.scene.SetActive(false);
					}
				}
			} else if (this.transPhase < 0.0f) {
				this.transProgress = 0.0f;
				this.transPhase = 0.0f;

				// The wipe is finished only once the phase drops below 0, with transProgress back
				// at 0. The runner waits for that state.
				this.numTransitions += 1;
				if (this.numTransitions == 3) {
					this.numTransitions = 0;
				}
			}
		}

		if (this.onHold) {
			for (int i = 0; i < this.rndrWorker.Length; i++) {
				// sprZombie is indexed with the same timer as sprHuman, so it needs at least as
				// many frames.
				this.rndrWorker[i].sprite = (this.isZombies ? this.sprZombie[(int)this.timer] : this.sprHuman[(int)this.timer]);
			}

			for (int i = 0; i < this.rndrBoxes.Length; i++) {
				Transform box = this.boxes[i];
				// Only boxes within 1.5 workerDist of centre, the three middle positions, animate
				// during a hold.
				if (Mathf.Abs(box.localPosition.x) > this.workerDist * 1.5f) {
					continue;
				}

				this.rndrBoxes[i].sprite = this.sprBox[(int)this.boxFrames[i]];
				this.boxFrames[i] = Mathf.Min(this.boxFrames[i] + (Time.deltaTime * this.animSpeed), this.sprBox.Length - 1);
			}

			this.timer += Time.deltaTime * this.animSpeed;
			// A hold lasts one pass through sprHuman. elapsedDist then drops by one worker
			// spacing, so counting starts over for the next stop.
			if (this.timer >= this.sprHuman.Length) {
				this.onHold = false;
				this.elapsedDist -= this.workerDist;

				for (int i = 0; i < this.rndrBoxes.Length; i++) {
					// When the hold ends, a box below frame 9 snaps back to its first sprite and
					// any other box shows the last one.
					if (this.boxFrames[i] < 9.0f) {
						this.rndrBoxes[i].sprite = this.sprBox[0];
					} else {
						this.rndrBoxes[i].sprite = this.sprBox[this.sprBox.Length - 1];
					}
				}
			}
		} else {
			this.timerConveyor = (this.timerConveyor + (Time.deltaTime * this.animSpeedConveyor)) % this.sprConveyor.Length;
			this.rndrConveyor.sprite = this.sprConveyor[(int)this.timerConveyor];


			float dist = this.moveSpeed * Time.deltaTime;
			// If this step would carry the belt past the next stop, it is cut short to land
			// exactly on it. For example, with workerDist 2.5, elapsedDist 2.4 and a step of -0.2:
			// 0.2 > 0.1, so the step becomes -0.1, elapsedDist reaches 2.5 and the hold begins.
			if (-dist > this.workerDist - this.elapsedDist) {
				dist = this.elapsedDist - this.workerDist;
				this.onHold = true;
				this.timer = 0;
			}
			this.elapsedDist -= dist;

			for (int i = 0; i < this.boxes.Length; i++) {
				Vector3 p = this.boxes[i].localPosition;
				p.x += dist;
				// The five boxes span 5 workerDist. A box that passes -2.5 workerDist (-6.25 at
				// 2.5) jumps 12.5 to the right end as a fresh box.
				if (p.x < (-2.5f * this.workerDist)) {
					p.x = p.x + (5.0f * this.workerDist);
					this.boxFrames[i] = 0;
					this.rndrBoxes[i].sprite = this.sprBox[0];
				}
				this.boxes[i].localPosition = p;
			}
		}
	}

}
