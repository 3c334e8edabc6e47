/*
 * Holds two small UI animation helpers: a serializable set of blink timings whose total length is
 * derived on every read, and a component that keeps its own RectTransform pinned to the moving
 * fill edge of an Image, shifted by an x offset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers {

[Serializable]
public class BlinkSettings {
	public float blinkStartDelay;
	public int   blinkTimes;
	public float blinkInterDelay;
	private float totalDuration;

	public float TotalDuration {
		// Recomputed on each read, so a value given to the setter is overwritten by the next get;
		// e.g. delay 0.5 with 3 blinks 0.2 apart gives 0.5 + 3 × 0.2 = 1.1.
		get { return CalculateTotalDuration(); }
		set { totalDuration = value; }
	}

	private float CalculateTotalDuration() {
		totalDuration = (blinkStartDelay + (blinkTimes * blinkInterDelay));
		return totalDuration;
	}
}

public class FillImageEdge : MonoBehaviour {
	public bool  enable;
	public Image image;
	public float offset;

	private Vector2 imagePoint;
	private RectTransform imageRect;
	private float imageLength;

	void OnEnable() {
		imageRect  = image.GetComponent<RectTransform>();
		imageLength = imageRect.rect.width;
		imagePoint = imageRect.anchoredPosition;
	}

	void Update() {
		if (gameObject.activeInHierarchy && enable) {
			// Left edge of the image plus its filled width: anchored x 0, width 200, fill 0.25 and
			// offset 0 give -100 + 50 = -50. Width and position are cached in OnEnable, so later
			// resizing is only seen after re-enabling.
			GetComponent<RectTransform>().anchoredPosition =
					new Vector2(imagePoint.x - imageLength / 2 +
					            (image.fillAmount * imageLength) + offset,
							imagePoint.y);
		}
	}
}
}
