/*
 * On mobile, turns touches into on-screen button input; on other platforms it hides its buttons
 * and disables itself. It caches each button's horizontal screen range and tests active touches by
 * x only. Results go out through static fields: xAxis from the first two buttons and buttonPress
 * for the rest. Extra buttons appear according to the unlocked gun count and a prompt flag that
 * other code must set again each frame. Touches are ignored until a frame with no active touch has
 * passed since enabling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlsMobile : MonoBehaviour {

	public static float xAxis = 0f;
	public static bool showPrompt;
	private bool m_showPrompt;

	public RectTransform[] buttons;
	private bool[] btnPressed;
	private float[] btnLimits;
	public GameObject[] subButtons;

	private float btnWidth;

	public float pressScale = 2f;

	public static bool[] buttonPress = new bool[3];

	private int shownButtons = 3;

	private int wScreen;
	private Vector3 pScale;
	private bool showShoot;
	private bool showSwitch;

	private bool noTouches;

	/// <summary>
	/// The first two Update calls do nothing.
	/// </summary>
	private int skipFrames = 2;
	
	// Use this for initialization
	void Start () {
		if (!Application.isMobilePlatform) {
			for (int b = 0; b < buttons.Length; b++) {
				buttons [b].gameObject.SetActive (false);
			}
			enabled = false;
			return;
		}
		btnPressed = new bool[buttons.Length];
		btnLimits = new float[buttons.Length];
	}

	private void OnEnable () {
		noTouches = false;
	}

	// Update is called once per frame
	void Update () {
		if (skipFrames > 0) {
			skipFrames--;
			return;
		}

		if ((wScreen != Screen.width) || (pScale != transform.localScale)) {
			wScreen = Screen.width;
			pScale = transform.localScale;
			btnWidth = buttons [0].sizeDelta.x * pScale.x;
			for (int l = 0; l < buttons.Length; l++) {
				btnLimits [l] = buttons [l].anchoredPosition.x * pScale.x;
				// Each limit is a button's right edge in pixels: from index 2 it is measured back
				// from the screen width, and for the first two it is anchored x plus width. A
				// touch hits when its x lies within btnWidth to the left of that edge.
				if (l >= 2) {
					btnLimits [l] = wScreen + btnLimits [l];
				}
				else {
					btnLimits [l] += btnWidth;
				}
			}
		}

		for (int b = 0; b < buttonPress.Length; b++) {
			buttonPress [b] = false;
		}

		bool[] doesPress = new bool[btnPressed.Length];
		bool noTouchesThisFrame = true;
		foreach (var t in Input.touches) {
			if ((t.phase == TouchPhase.Ended) || (t.phase == TouchPhase.Canceled)) { continue; }
			noTouchesThisFrame = false;
			float touchX = t.position.x;
			// Before a touch-free frame has been seen, touches only mark this frame as touched and
			// press nothing.
			if (!noTouches) { continue; }
			for (int b = 0; b < shownButtons; b++) {
				if ((btnLimits [b] >= touchX) && (btnLimits [b] <= touchX + btnWidth)) {
					doesPress [b] = true;
					if (!btnPressed [b]) { UpdateVisual (b, true); }
					// Buttons 2 to 4 map to buttonPress 0 to 2; the first two only feed xAxis.
					if (b >= 2) {
						buttonPress [b - 2] = true;
					}
					// Each touch presses at most one button, the first whose range holds it.
					break;
				}
			}
		}
		if (noTouchesThisFrame) { noTouches = true; }

		for (int b = 0; b < buttons.Length; b++) {
			if (btnPressed [b] && (!doesPress [b])) { UpdateVisual (b, false); }
		}
		xAxis = 0f;
		// Pressing both directions gives 0.
		if (btnPressed [0]) { xAxis -= 1f; }
		if (btnPressed [1]) { xAxis += 1f; }

		if (showShoot != (Shooter.unlockedGuns > 0)) {
			showShoot = (Shooter.unlockedGuns > 0);
			UpdateShownButtons ();
		}
		if (showSwitch != (Shooter.unlockedGuns > 1)) {
			showSwitch = (Shooter.unlockedGuns > 1);
			UpdateShownButtons ();
		}
		if (m_showPrompt != showPrompt) {
			m_showPrompt = showPrompt;
			UpdateShownButtons ();
		}
		// Cleared every frame, so the prompt stays shown only while it is set again before each
		// Update.
		showPrompt = false;
	}

	private void UpdateShownButtons () {
		subButtons [0].SetActive (!m_showPrompt);
		subButtons [1].SetActive (m_showPrompt);

		buttons [3].gameObject.SetActive (showShoot || m_showPrompt);
		buttons [4].gameObject.SetActive (showSwitch);

		if (showSwitch) {
			// shownButtons limits which buttons touches are tested against, so hidden buttons
			// cannot be pressed.
			shownButtons = 5;
		}
		else if (showShoot || m_showPrompt) {
			shownButtons = 4;
		}
		else {
			shownButtons = 3;
		}
	}

	private void UpdateVisual (int button, bool pressed) {
		if (btnPressed [button] == pressed) { return; }
		btnPressed [button] = pressed;
		// With pressScale 0 or less, only the pressed state is tracked; otherwise the height is
		// multiplied or divided.
		if (pressScale <= 0f) { return; }
		Vector2 scale = buttons [button].sizeDelta;
		if (pressed) {
			scale.y *= pressScale;
		}
		else {
			scale.y /= pressScale;
		}
		buttons [button].sizeDelta = scale;
	}
}
