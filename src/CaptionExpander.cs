/*
 * Widens a caption from padding to its authored width over half a second, then lets it drift
 * upward. While the static goFast flag is set it also rises much faster; ExpandNow jumps straight
 * to full width.
 */
using UnityEngine;

public class CaptionExpander : MonoBehaviour {
	
	public float padding = 16f;

	private RectTransform captionRTR;
	private Vector2 captionSize;

	public const float delay = 0.5f;
	private float timer;

	public const float steadyAscendSpeed = 0.45000002f;
	public const float steadyAscendFast = 19.2f;

	public static bool goFast;
	
	private void Start () {
		captionRTR = GetComponent<RectTransform> ();
		captionSize = captionRTR.sizeDelta;
		captionRTR.sizeDelta = new Vector2 (padding, captionSize.y);
	}
	
	private void Update () {
		if (Globals.paused) { return; }

		if (timer < delay) {
			timer += Time.deltaTime;
			// Clamped so the final lerp lands exactly on the full width.
			if (timer > delay) { timer = delay; }

			float t = Mathf.Lerp (padding, captionSize.x, timer / delay);
			captionRTR.sizeDelta = new Vector2 (t, captionSize.y);
		}
		else {
			transform.position += steadyAscendSpeed * Time.deltaTime * Vector3.up;
		}
		if (goFast) {
			transform.position += steadyAscendFast * Time.deltaTime * Vector3.up;
		}
	}

	public void ExpandNow () {
		timer = delay;
		captionRTR.sizeDelta = captionSize;
	}
}
