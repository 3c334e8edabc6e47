/*
 * Makes an object drift around its starting local position: it eases toward a random point within
 * a random radius and, after a cooldown, picks a new point. Movement runs only while enabled and
 * while the injected StateManager reports one of the listed game states. Activate(false) sends the
 * object back to its start instead of stopping it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers {
public class HoverBubble : MonoBehaviour {
	public class Factory : Factory<HoverBubble> {}

	[Serializable]
	public class Settings {
		public bool         enabled = true;
		[Range(0f, 1000f)] public float        radiusMin = 1;
		[Range(0f, 1000f)] public float        radiusMax = 2;
		[Range(0f, 10f)]   public float        hoverSpeedMin = 0.1f;
		[Range(0f, 20f)]   public float        hoverSpeedMax = 0.5f;
		[Range(0f, 10f)]   public float        coolDownMin = 1f;
		[Range(0f, 100f)]  public float        coolDownMax = 2f;
		public List<GameState> activeGameStates = new List<GameState>();

		public float RandomRadius() {
			return UnityEngine.Random.Range(radiusMin, radiusMax);
		}

		public float RandomSpeed() {
			return UnityEngine.Random.Range(hoverSpeedMin, hoverSpeedMax);
		}

		public float RandomCoolDown() {
			return UnityEngine.Random.Range(coolDownMin, coolDownMax);
		}
	}

	public Settings settings = new Settings();

	public float nextCooldown;
	private float coolDownCounter;

	private Vector2 startPoint;
	private Vector2 targetPoint;

	private bool returnToStart;

	private StateManager stateManager;

	[Inject]
	public void Construct(StateManager stateManager) {
		this.stateManager = stateManager;
	}

	/// <summary>
	/// Keeps the given Settings instance, so objects initialised with the same instance share
	/// changes such as enabled.
	/// </summary>
	public void Init(Settings settings) {
		this.settings = settings;
	}

	public void Activate(bool enable) {
		if (enable) {
			settings.enabled = true;
		}

		returnToStart = !enable;
	}

	void Start() {
		startPoint = transform.localPosition;
		TargetNewRandomPoint();
		// Rolled only once here, so every later cycle lasts the same time.
		nextCooldown = settings.RandomCoolDown();
	}

	void Update() {
		if (settings.enabled && settings.activeGameStates.Contains(stateManager.gameState)) {
			if (coolDownCounter < nextCooldown) {
				if (returnToStart) {
					MoveToStartPoint();
				}
				else {
					MoveToTargetPoint();
				}
			}
			else {
				TargetNewRandomPoint();
			}
		}
	}

	void MoveToTargetPoint() {
		// Speed is re-rolled each frame and the factor moves a fraction of the remaining distance,
		// e.g. speed 0.5 at 60 fps covers about 0.8% per frame; the Vector2 target pulls z toward
		// 0.
		transform.localPosition = Vector3.Lerp(transform.localPosition, targetPoint, Time.deltaTime * settings.RandomSpeed());
		coolDownCounter       += Time.deltaTime;
	}

	void MoveToStartPoint() {
		// The fixed factor of 10 brings the object back much faster than normal drifting.
		transform.localPosition = Vector3.Lerp(transform.localPosition, startPoint, Time.deltaTime * 10);
		coolDownCounter         += Time.deltaTime;
	}

	void TargetNewRandomPoint() {
		coolDownCounter = 0;
		targetPoint     = startPoint + UnityEngine.Random.insideUnitCircle * settings.RandomRadius();
	}
}

}
