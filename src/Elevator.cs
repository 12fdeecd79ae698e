/*
 * Moves a platform vertically between its start and maxDisplace units away. It waits interval
 * seconds at each end and optionally at mid stops, running on its timer or on Trigger. FixedUpdate
 * moves it, attaches bodies that land on top through onElevator, and fades its sound in and out.
 * Update sets the panel sprite: blinking when idle, by direction when active. All instances sit in
 * a static list for dynamic bodies to test with CheckDynamicBody.
 */
using System.Collections.Generic;
using UnityEngine;

public class Elevator : MonoBehaviour {

	public float maxDisplace;
	/// <summary>
	/// Distance covered on the current leg, reset to 0 at each end.
	/// </summary>
	private float displace;
	public float moveSpeed;
	public float interval;
	public bool mustReturn;
	public const float intervalReturn = 5f;
	public float intervalMid;
	private float timer;
	public float velocity;
	public float yPrev;
	private float direction = 1f;

	public float xMin = -1f;
	public float xMax = 2f;

	public float[] midStops;
	public bool stopOnGo;
	public bool stopOnReturn;
	private int curStop;

	public SpriteRenderer panel;
	public Sprite[] sprPanel;
	public const float panelBlinkPeriod = 0.6f;

	private AudioSource au;
	public float maxVol = 1f;
	public const float minPitch = 0.5f;
	public const float fadeDur = 1f;
	private float fade;

	public static List<Elevator> list = new List<Elevator> ();
	
	private void Start () {
		// The first departure waits interval seconds; with interval 0 the elevator stays until
		// triggered.
		timer = interval;
		au = GetComponent<AudioSource> ();
		list.Add (this);
	}

	private void OnDestroy () {
		list.Remove (this);
	}

	private bool isPaused;

	// Update is called once per frame
	void Update () {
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

		if (!panel) { return; }
		if ((timer <= 0f) && (velocity == 0f)) {
			panel.sprite = sprPanel [((Time.time % panelBlinkPeriod) > (0.5f * panelBlinkPeriod)) ? 1 : 0];
		}
		else {
			panel.sprite = sprPanel [((direction * moveSpeed) > 0f) ? 1 : 0];
		}
	}

	private void FixedUpdate () {
		if (Globals.paused) { return; }
		Transform trans = transform;

		// Stored before moving so landing checks can compare previous heights.
		yPrev = trans.position.y;
		if (timer > 0f) {
			timer -= Time.deltaTime;
			if (timer <= 0f) {
				velocity = moveSpeed * direction;
			}
		}
		else {
			// Absolute value, so displace grows on both legs.
			displace += Mathf.Abs (velocity) * Time.deltaTime;
			if ((direction > 0f && stopOnGo) || (direction < 0f && stopOnReturn)) {
				// Mid stops are distances along the current leg in ascending order; curStop counts
				// those already served, e.g. {3, 6} stops at 3 and then at 6.
				if (curStop < midStops.Length && (displace >= midStops [curStop])) {
					// Snaps y to the nearest whole unit at each stop.
					RoundPosition ();
					timer = intervalMid;
					velocity = 0f;
					curStop += 1;
				}
			}
			if (displace >= maxDisplace) {
				RoundPosition ();
				timer = interval;
				velocity = 0f;
				curStop = 0;
				if (direction == 0f) {
					direction = 1f;
				}
				else {
					direction = -direction;
				}
				// With mustReturn and interval 0, after arriving at the far end the elevator waits
				// 5 s and goes back on its own.
				if (mustReturn && timer <= 0f && direction < 0f) {
					timer = intervalReturn;
				}
				displace = 0f;
			}
		}
		if (velocity != 0f) {
			trans.position += velocity * Time.deltaTime * Vector3.up;
		}

		float triggerX = transform.position.x;

		// Onto the elevator
		foreach (Body2D b in Body2D.bList) {
			// Already on a rising elevator
			if (b.velocity.y > velocity) {
				continue;
			}
			else if (b.onElevator && (b.onElevator.velocity >= velocity)) {
				// Already on an identical elevator - does not check for priority
				continue;
			}
			Vector2 position = b.rb2d.position;
			float x = position.x;
			float y = position.y;

			// Landing test: body x is within xMin to xMax of the elevator, and the body crossed
			// down through 1 unit above the elevator's pivot since the last step.
			if ((x > triggerX + xMin) && (x < triggerX + xMax) && ((b.yPrev - 1f) >= yPrev) && (y - 1f <= transform.position.y)) {
				b.onElevator = this;
				b.velocity.y = 0f;
			}
		}

		if ((timer > 0f) || (velocity != 0f)) {
			fade = Mathf.Min (1f, fade + (Time.deltaTime / fadeDur));
		}
		else {
			fade = Mathf.Max (0f, fade - (Time.deltaTime / fadeDur));
		}
		// Volume is full from half fade, and pitch rises from 0.5 to 1; fade 0.25 gives half of
		// maxVol at pitch 0.625.
		au.volume = Mathf.Clamp01 (fade * 2f) * maxVol;
		au.pitch = Mathf.Lerp (minPitch, 1f, fade);
	}
	
	private void RoundPosition () {
		Vector3 pos = transform.position;
		pos.y = Mathf.Round (pos.y);
		transform.position = pos;
	}

	/// <summary>
	/// Same landing test for dynamic bodies, but it turns off their gravity, and it does not skip
	/// rising bodies.
	/// </summary>
	public void CheckDynamicBody (BodyDynamic2D b) {
		if (b.onElevator && (b.onElevator.velocity >= velocity)) {
			// Already on an identical elevator - does not check for priority
			return;
		}
		Vector2 position = b.rb2d.position;
		float x = position.x;
		float y = position.y;

		float triggerX = transform.position.x;

		if ((x > triggerX + xMin) && (x < triggerX + xMax) && ((b.yPrev - 1f) >= yPrev) && (y - 1f <= transform.position.y)) {
			b.onElevator = this;
			b.rb2d.gravityScale = 0f;
		}
	}

	// Manual elevator trigger
	public bool Trigger (float delay = 0f) {
		// Accepted only while fully stopped; a positive delay starts the elevator later through
		// the wait timer.
		if ((timer <= 0f) && (velocity == 0f)) {
			if (delay > 0f) {
				timer = delay;
			}
			else {
				velocity = moveSpeed * direction;
			}
			return true;
		}
		return false;
	}

	// Emergency return trigger
	public void EmergencyReturn (float dir = -1f) {
		// Acts only while waiting or moving; reversing mirrors displace, so maxDisplace 10 with
		// displace 7 becomes 3 and the return leg ends after 7 units.
		if (timer > 0f || velocity != 0f) {
			timer = 0f;
			if (this.direction != dir) {
				this.direction = dir;
				displace = maxDisplace - displace;
			}
			velocity = moveSpeed * direction;
		}
	}
}
