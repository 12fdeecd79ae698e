using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes a UI based on the given screen resolution.
/// </summary>
public class CustomCanvasScaler : CanvasScaler {
	private const float kLogBase = 2;

	private Canvas m_RootCanvas;

	protected override void OnEnable () {
		m_RootCanvas = GetComponent<Canvas> ();
		base.OnEnable ();
	}

	protected override void HandleScaleWithScreenSize () {
		Vector2 screenSize;
		// A camera-space canvas is measured in camera pixels, not full screen.
		if (m_RootCanvas.worldCamera != null) {
			screenSize = new Vector2 (m_RootCanvas.worldCamera.pixelWidth, m_RootCanvas.worldCamera.pixelHeight);
		}
		else {
			screenSize = new Vector2 (Screen.width, Screen.height);
		}

		int targetDisplay = m_RootCanvas.targetDisplay;
		// Display 0 keeps the size from above; other connected displays use their own rendering
		// size.
		if (targetDisplay > 0 && targetDisplay < Display.displays.Length) {
			Display display = Display.displays [targetDisplay];
			screenSize = new Vector2 (display.renderingWidth, display.renderingHeight);
		}

		float scaleFactor = 0;

		switch (m_ScreenMatchMode) {
		case ScreenMatchMode.MatchWidthOrHeight: {
			// We take the log of the relative width and height before taking the average.
			// Then we transform it back in the original space.
			// the reason to transform in and out of logarithmic space is to have better behavior.
			// If one axis has twice resolution and the other has half, it should even out if widthOrHeight value is at 0.5.
			// In normal space the average would be (0.5 + 2) / 2 = 1.25
			// In logarithmic space the average is (-1 + 1) / 2 = 0
			float logWidth = Mathf.Log (screenSize.x / m_ReferenceResolution.x, kLogBase);
			float logHeight = Mathf.Log (screenSize.y / m_ReferenceResolution.y, kLogBase);
			float logWeightedAverage = Mathf.Lerp (logWidth, logHeight, m_MatchWidthOrHeight);
			scaleFactor = Mathf.Pow (kLogBase, logWeightedAverage);
			break;
		}

		case ScreenMatchMode.Expand: {
			// Expand uses the smaller ratio; for example 1920x1080 against 1280x720 gives 1.5.
			scaleFactor = Mathf.Min (screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
			break;
		}

		case ScreenMatchMode.Shrink: {
			// Shrink uses the larger ratio, so the UI fills the bigger axis.
			scaleFactor = Mathf.Max (screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
			break;
		}
		}

		SetScaleFactor (scaleFactor);
		// SetScaleFactor and SetReferencePixelsPerUnit are called as the base handler does.
		SetReferencePixelsPerUnit (m_ReferencePixelsPerUnit);
	}
}
