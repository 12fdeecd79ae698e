/*
 * Drives UI Image effects on unpaused frames: cycling sprites, blinking, and sliding from the
 * start position along scrollOffset, either looping or ping-ponging, optionally reshaped by a
 * curve.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAnim : MonoBehaviour {

	public bool isAnimated;
	public Sprite[] sprAnim;
	public float speedAnim;
	private float timer;

	public bool isBlinking;
	public float blinkPeriod;

	public bool isScrolling;
	public Vector3 scrollOffset;
	public float scrollSpeed;
	public bool onlySlide;
	public bool useAnimCurve;
	public AnimationCurve curve;

	private Image rndr;

	private Vector3 initPos;
	
	private void Start () {
		rndr = GetComponent<Image> ();
		initPos = transform.position;
	}
	
	private void Update () {
		if (Globals.paused) { return; }

		if (isAnimated) {
			// The sprite is chosen before the timer advances; wrapping by the frame count keeps
			// the index in range.
			rndr.sprite = sprAnim [(int)timer];
			timer = (timer + Time.deltaTime * speedAnim) % sprAnim.Length;
		}

		if (isBlinking) {
			// Visible during the first half of each blink period.
			rndr.enabled = ((Time.time % blinkPeriod) < (0.5f * blinkPeriod));
		}

		if (isScrolling) {
			float intensity = 0f;
			if (onlySlide) {
				intensity = (Time.time * scrollSpeed) % 1f;
			}
			else {
				intensity = Mathf.PingPong (Time.time * scrollSpeed, 1f);
			}
			if (useAnimCurve) {
				intensity = curve.Evaluate (intensity);
			}
			transform.position = initPos + scrollOffset * intensity;
		}
	}
}
