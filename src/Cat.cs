/*
 * Animates and voices a cat that faces the nearest living player and meows when one comes in
 * range. It can repeat the meow at random intervals until the player moves past a wider range.
 * Touching its trigger pets it: the player is placed beside the cat, frozen and made invincible,
 * and the cat purrs for purrDur seconds. phase selects idle (0), meow (1) or purr (2); purring
 * overrides meowing and blocks facing, meow checks and new pets. Audio pauses and resumes with the
 * global pause flag.
 */
using UnityEngine;

public class Cat : MonoBehaviour {

	public Sprite[] sprIdle;
	public float speedIdle;

	public Sprite[] sprMeow;
	public float speedMeow;

	public Sprite[] sprPurrCustom;
	public float speedPurrCustom;

	private Sprite sprPurr;
	public int phase;
	private float timer;

	public float purrDur = 4f;
	private float purrTimer;
	public float petDur = 2f;

	public Vector2 petOffset = new Vector2 (0.75f, 0.5f);

	private bool meowing;
	public AudioClip[] auMeow;
	public AudioClip auPurr;
	public float minMeowPitch;
	public float maxMeowPitch = 1f;
	public float meowVol = 0.75f;
	private bool inMeow;
	public float meowInDist = 25f;
	public float meowOutDist = 64f;
	/// <summary>
	/// Delays picked at random after each meow; empty means no repeat.
	/// </summary>
	public float[] remeowIntervals;
	private float remeowTimer;
	public bool endRemeowIfPetted;

	private SpriteRenderer rndr;
	private AudioSource au;

	private void Start () {
		rndr = GetComponent<SpriteRenderer> ();
		au = GetComponent<AudioSource> ();
		// The sprite set in the scene becomes the still purr frame when no custom purr animation
		// is given.
		sprPurr = rndr.sprite;
	}

	private bool isPaused;

	private void Update () {
		if (isPaused != Globals.paused) {
			isPaused = Globals.paused;
			if (isPaused) {
				au.Pause ();
			}
			else {
				au.UnPause ();
			}
		}
		if (Globals.paused) { return; }

		int phasePrev = phase;
		if (purrTimer > 0f) {
			phase = 2;
			purrTimer -= Time.deltaTime;
			meowing = false;
		}
		else if (meowing) {
			phase = 1;
		}
		else {
			phase = 0;
		}
		if (phase != phasePrev) {
			// Restarting the timer on a phase change makes each animation begin at its first
			// frame.
			timer = 0f;
		}

		if (phase == 0) {
			timer = (timer + Time.deltaTime * speedIdle) % sprIdle.Length;
			rndr.sprite = sprIdle [(int)timer];
		}
		else if (phase == 1) {
			timer += Time.deltaTime * speedMeow;
			// The meow plays once; after its last frame, meowing ends and the next frame falls
			// back to idle.
			if (timer >= sprMeow.Length) {
				meowing = false;
			}
			else {
				rndr.sprite = sprMeow [(int)timer];
			}
		}
		else if (phase == 2) {
			if (sprPurrCustom.Length == 0) {
				rndr.sprite = sprPurr;
			}
			else {
				timer = (timer + Time.deltaTime * speedPurrCustom) % sprPurrCustom.Length;
				rndr.sprite = sprPurrCustom [(int)timer];
			}
		}

		if (purrTimer > 0f) { return; }

		Platformer2D player = null;
		float playerDist = 0f;
		for (int p = 0; p < Platformer2D.list.Count; p++) {
			Platformer2D plr = Platformer2D.list [p];
			if (plr.hp <= 0) { continue; }
			// Squared distance, so meowInDist 25 and meowOutDist 64 mean 5 and 8 units.
			float dist = (transform.position - plr.transform.position).sqrMagnitude;
			if ((player == null) || (dist < playerDist)) {
				player = plr;
				playerDist = dist;
			}
		}

		if (player != null) {
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Sign (player.transform.position.x - transform.position.x);
			transform.localScale = scale;

			// Hysteresis: entering range meows once, and only passing the wider out distance
			// leaves it and clears the repeat countdown.
			if (!inMeow) {
				if (playerDist < meowInDist) {
					inMeow = true;
					Meow ();
				}
			}
			else {
				if (playerDist > meowOutDist) {
					inMeow = false;
					remeowTimer = 0f;
				}
			}
		}

		if (inMeow) {
			// The repeat countdown runs only while no clip plays, so the delay starts after the
			// current sound ends.
			if ((remeowTimer > 0f) && (!au.isPlaying)) {
				remeowTimer -= Time.deltaTime;
				if (remeowTimer <= 0f) {
					Meow ();
				}
			}
		}
	}

	private void Meow (bool noRemeow = false) {
		meowing = true;
		au.Stop ();
		au.volume = meowVol;
		au.pitch = Random.Range (minMeowPitch, maxMeowPitch);
		au.clip = auMeow [Random.Range (0, auMeow.Length)];
		au.Play ();
		if ((!noRemeow) && remeowIntervals.Length > 0) {
			remeowTimer = remeowIntervals [Random.Range (0, remeowIntervals.Length)];
		}
	}

	private void OnTriggerEnter2D (Collider2D collision) {
		if (purrTimer > 0f) { return; }
		
		Platformer2D player = collision.GetComponent<Platformer2D> ();

		if (!player) { return; }

		Vector3 scale = transform.localScale;
		scale.x = Mathf.Sign (player.transform.position.x - transform.position.x);
		transform.localScale = scale;
		
		// The player copies the cat's scale, negated for flipToFaceLeft; the second negation
		// restores scale.x so the offset below follows the cat's facing.
		if (player.flipToFaceLeft) { scale.x = -scale.x; }
		player.transform.localScale = scale;
		if (player.flipToFaceLeft) { scale.x = -scale.x; }

		Vector2 offset = petOffset;
		offset.x *= scale.x;
		// Example: petOffset (0.75, 0.5) with the player on the cat's left (scale.x -1) puts the
		// player 0.75 left and 0.5 up.
		player.transform.position = transform.position + (Vector3)offset;

		player.petting = true;
		player.noMoveTimer = petDur;
		player.invincible = petDur;
		player.flyback = 0f;
		player.stunned = 0f;

		au.Stop ();
		au.volume = 1f;
		au.pitch = 1f;
		au.clip = auPurr;
		au.Play ();
		// While this runs down, Update stays in phase 2 and skips all player checks.
		purrTimer = purrDur;
		if (endRemeowIfPetted) {
			remeowTimer = 0f;
		}
	}
}
