/*
 * Moves a target transform back and forth between its local start coordinate and the fixed
 * coordinate settings.range, on x, y or both, while enabled, the target is active and the game
 * state is listed. Each frame adds incement to a phase that Mathf.PingPong folds into the range 0
 * to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers {

public class PongPosition : MonoBehaviour {
	[Serializable]
	public class Settings {
		public bool         debugOn;
		public float        range;
		public float        incement;
		public Orientation  orientation;
		public bool         enabled = true;
		public List<GameState> activeGameStates = new List<GameState>();
	}

	public Settings settings = new Settings();

	public Transform targetTransform;
	public Vector3         startPoint;

	private float          pongValue;
	private StateManager stateManager;

	[Inject]
	public void Construct(StateManager stateManager) {
		this.stateManager = stateManager;
	}

	void OnEnable() {
		// The start point is captured again every time the component is enabled.
		startPoint = targetTransform.localPosition;
		if (settings.debugOn) {
			Debug.Log(startPoint.ToString());
		}
	}

	void Update() {
		if (settings.enabled && targetTransform.gameObject.activeInHierarchy && settings.activeGameStates.Contains(stateManager.gameState)) {
			// Frame based: an incement of 0.01 at 60 fps makes one trip in about 1.7 seconds.
			pongValue += settings.incement;

			float          value        = CalcFinalValue();
			Vector2 finalPosVector = new Vector2(
					(settings.orientation == Orientation.horizontal || settings.orientation == Orientation.both)
							? value
							: targetTransform.localPosition.x,
					(settings.orientation == Orientation.vertical || settings.orientation == Orientation.both)
							? value
							: targetTransform.localPosition.y);

			if (settings.debugOn) {
				Debug.Log(finalPosVector.ToString());
			}

			targetTransform.localPosition = finalPosVector;
		}
	}

	private float CalcFinalValue() {
		// range is an absolute coordinate, not an offset: start x 0, range 5 and phase 1.5, which
		// folds to 0.5, give 2.5.
		return Mathf.Lerp(StartPointValue(), settings.range, Mathf.PingPong(pongValue, 1));
	}

	private float StartPointValue() {
		// both takes startPoint.x, so with both the same value is written to x and y; any other
		// orientation starts from 0.
		return settings.orientation == Orientation.horizontal || settings.orientation == Orientation.both
				       ? startPoint.x
				       : settings.orientation == Orientation.vertical || settings.orientation == Orientation.both
						       ? startPoint.y
						       : 0;
	}
}
}
