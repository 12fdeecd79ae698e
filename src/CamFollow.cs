/*
 * Each frame the camera moves toward its followed transforms. With one target it snaps to it; with
 * several it eases toward their average under a speed cap. It then clamps the view inside the box
 * between two world-space corner markers and shows a right arrow, after a short debounce, while it
 * is pushed horizontally. Parallax backgrounds scroll their texture offsets by the camera's x.
 * Awake must run first, because it stores the starting position as the follow offset and detaches
 * the limit markers.
 */
using System.Collections.Generic;
using UnityEngine;

// Camera follow
public class CamFollow : MonoBehaviour {

	public static CamFollow me;
	
	// The target we are following
	public List<Transform> follow = new List<Transform> ();
	
	public float smoothener = 0.1f;
	public float fullReturnDur = 1f;
	/// <summary>
	/// Easing progress from 0 to 1 after the list drops from several targets to one; below 1 the
	/// camera eases instead of snapping.
	/// </summary>
	private float fullReturn = 1f;
	public float maxSpeed = 40f;

	public SpriteRenderer[] parallaxBG;
	public float[] parallaxSpeed;

	private float lastX;

	public Transform lumitDL;
	public Transform lumitUR;
	
	public GameObject arrowRight;
	public const float arrowDistFromBorder = 2f;
	private int arrowTimer;
	private const int arrowTimerMax = 5;

	private Vector3 offset;
	private Camera cam;
	
	private void Awake () {
		me = this;
		// Detached so the limits stay fixed in the world rather than moving with the camera.
		lumitDL.SetParent (null, true);
		lumitUR.SetParent (null, true);
		// The starting position becomes the fixed offset added to the target, which keeps the
		// camera's depth.
		offset = transform.position;
		cam = GetComponent<Camera> ();
	}
	
	public Vector3 customOffset;

	// Update is called once per frame
	void Update () {
		if (Globals.paused) { return; }

		if (follow.Count == 0) { return; }

		Vector3 pos = transform.position;
		// One target with easing finished: the camera lands exactly on it, with no smoothing or
		// speed cap.
		if (follow.Count == 1 && fullReturn >= 1f) {
			pos = follow [0].position + offset + customOffset;
		}
		else {
			Vector3 target = Vector3.zero;
			for (int f = 0; f < follow.Count; f++) {
				target += follow [f].position;
			}
			target /= follow.Count;
			Vector3 delta = target + offset + customOffset - pos;
			if (follow.Count > 1) {
				// Resetting progress here makes a later switch to one target ease in over
				// fullReturnDur seconds.
				fullReturn = 0f;
				delta *= smoothener;
			}
			else {
				fullReturn += Time.deltaTime / fullReturnDur;
				// Example: with fullReturnDur 1 and 0.1 s frames, the camera covers 10%, then 20%,
				// and so on of the remaining gap until fullReturn reaches 1.
				delta *= Mathf.Clamp01 (fullReturn);
			}
			delta.z = 0f;
			float deltaMag = delta.magnitude;
			if (deltaMag > 0.001f) {
				// Speed cap: with maxSpeed 40 and a 0.02 s frame, the camera moves at most 0.8
				// units, in the same direction.
				float magMax = maxSpeed * Time.deltaTime;
				if (deltaMag > magMax) {
					delta *= magMax / deltaMag;
				}
			}
			// Depth is left out of smoothing and the cap and jumps straight to target plus offset;
			// customOffset's z is not added here.
			delta.z = (target + offset - pos).z;

			pos += delta;
		}
		
		bool showRight = false;
		Vector3 extents = new Vector3 (cam.orthographicSize * cam.aspect, cam.orthographicSize);
		Vector3 min = pos - extents;
		Vector3 max = pos + extents;
		// Clamping happens only on an axis where the view is narrower than the limit box.
		if (((max.x - min.x) < (lumitUR.position.x - lumitDL.position.x))) {
			if (min.x < lumitDL.position.x) {
				pos.x += lumitDL.position.x - min.x;
				showRight = true;
			}
			if (max.x > lumitUR.position.x) {
				pos.x += lumitUR.position.x - max.x;
				showRight = true;
			}
		}
		if (((max.y - min.y) < (lumitUR.position.y - lumitDL.position.y))) {
			if (min.y < lumitDL.position.y) {
				pos.y += lumitDL.position.y - min.y;
			}
			if (max.y > lumitUR.position.y) {
				pos.y += lumitUR.position.y - max.y;
			}
		}

		if (transform.position != pos) { transform.position = pos; }

		if (Globals.me.cutsceneCanvas.activeSelf || (Transitions.inProgress != 0f)) { showRight = false; }
		if (arrowRight.activeSelf != showRight) {
			if (!showRight) {
				arrowRight.SetActive (false);
				arrowTimer = 0;
			}
			else {
				// The arrow appears only after 5 consecutive frames of wanting it, and showRight
				// stays false until then; hiding is immediate.
				arrowTimer++;
				if (arrowTimer >= arrowTimerMax) {
					arrowRight.SetActive (true);
					arrowTimer = 0;
				}
				else {
					showRight = false;
				}
			}
		}
		if (showRight) {
			Vector3 lPos = arrowRight.transform.localPosition;
			lPos.x = extents.x - arrowDistFromBorder;
			arrowRight.transform.localPosition = lPos;
		}

		if (lastX != transform.position.x) {
			lastX = transform.position.x;
			for (int p = 0; p < parallaxBG.Length; p++) {
				Vector2 offset = parallaxBG [p].material.mainTextureOffset;
				// Modulo 1 keeps the offset within one wrap; for example, x 13.5 at speed 0.1
				// gives 0.35.
				offset.x = (lastX * parallaxSpeed [p]) % 1;
				parallaxBG [p].material.mainTextureOffset = offset;
			}
		}
	}
}
