/*
 * Spins an object about z in FixedUpdate while it is active, enabled and in a listed game state.
 * With continuesRotation it turns a little every physics step; otherwise it waits nextCooldown
 * seconds, rolled once in Start, then jumps by an angle that is flipped at random when randomSide
 * is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers {
public class Rotary : MonoBehaviour {
	public class Factory : Factory<HoverBubble> {}

	[Serializable]
	public class Settings {
		public bool         continuesRotation;
		public bool         randomSide;
		public bool         enabled     = true;
		public float        baseTurnSpeed = 1f;
		[Range(0f, 10f)]  public float        speedMin    = 0.1f;
		[Range(0f, 20f)]  public float        speedMax    = 0.5f;
		[Range(0f, 10f)]  public float        coolDownMin = 1f;
		[Range(0f, 100f)] public float        coolDownMax = 2f;
		public List<GameState> activeGameStates = new List<GameState>();

		public float RandomSpeed() {
			return UnityEngine.Random.Range(speedMin, speedMax);
		}

		public float RandomCoolDown() {
			return UnityEngine.Random.Range(coolDownMin, coolDownMax);
		}
	}

	public Settings settings = new Settings();

	public float nextCooldown;
	private float coolDownCounter;

	private StateManager stateManager;

	[Inject]
	public void Construct(StateManager stateManager) {
		this.stateManager = stateManager;
	}

	public void Init(Settings settings) {
		this.settings = settings;
	}

	/// <summary>
	/// Sets enabled both ways, so passing false stops rotation at once.
	/// </summary>
	public void Activate(bool enable) {
		settings.enabled = enable;
	}

	void Start() {
		nextCooldown = settings.RandomCoolDown();
	}

	void FixedUpdate() {
		if (gameObject.activeInHierarchy && settings.enabled && settings.activeGameStates.Contains(stateManager.gameState)) {
			if (settings.continuesRotation) {
				// In FixedUpdate deltaTime is the fixed step, so baseTurnSpeed is in degrees per
				// second: 90 at a 0.02 step turns 1.8 degrees per step.
				transform.Rotate(new Vector3(transform.rotation.x, transform.rotation.y, Time.deltaTime * settings.baseTurnSpeed));
			}
			else if (coolDownCounter < nextCooldown) {
				coolDownCounter += Time.deltaTime;
			}
			else {
				coolDownCounter = 0;
				// The jump grows with Time.time: at 30 seconds with a rolled speed of 0.3 it turns
				// 9 degrees.
				transform.Rotate(new Vector3(transform.rotation.x, transform.rotation.y,
				                             Time.time * settings.RandomSpeed() * (settings.randomSide ? (Tools.RandomBool() ? 1 : -1) : 1)));
			}
		}
	}
}

}
