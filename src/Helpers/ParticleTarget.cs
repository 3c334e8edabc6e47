/*
 * Pulls the live particles of the attached ParticleSystem toward a target transform each frame
 * while enabled and in a listed game state. Particles are read into a buffer, moved, and written
 * back with the same count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers {

[RequireComponent(typeof(ParticleSystem))]
public class ParticleTarget : MonoBehaviour {
	public class Factory : Factory<ParticleTarget> {}

	[Serializable]
	public class Settings {
		public bool         debugOn;
		public float        speed;
		public bool         enabled = true;
		public List<GameState> activeGameStates = new List<GameState>();
	}

	public Settings settings = new Settings();

	public Transform        target;
	private   ParticleSystem            parSystem;
	private   Vector2       targetPoint;
	private   StateManager              stateManager;

	/// <summary>
	/// Static and shared by every instance; GetParticles fills at most these 1000 slots, so any
	/// particles beyond that are not moved.
	/// </summary>
	static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1000];

	[Inject]
	public void Construct(StateManager stateManager) {
		this.stateManager = stateManager;
		// Update tests parSystem first, so the component does nothing until injection has run.
		CheckReferences();
	}

	void Update() {
		if (settings.enabled && parSystem != null && settings.activeGameStates.Contains(stateManager.gameState)) {
			targetPoint = new Vector3(target.position.x, target.position.y, 0);

			int nbOfParticles = parSystem.GetParticles(particles);

			for (int i = 0; i < nbOfParticles; i++) {
				ParticleSystem.Particle p = particles[i];
				float                   d = Vector3.Distance(targetPoint, p.position);

				if (d > 0.1f) {
					// Not scaled by deltaTime: each frame moves a particle by up to speed units
					// toward the target flattened to z 0, and particles within 0.1 are left where
					// they are.
					p.position = Vector3.MoveTowards(p.position, targetPoint, settings.speed);

					if (settings.debugOn) {
						Debug.Log("Particle: " + i + ", " + p.position);
					}

					particles[i] = p;
				}
			}

			parSystem.SetParticles(particles, nbOfParticles);
		}
	}

	private void CheckReferences() {
		if (parSystem == null) {
			parSystem = GetComponent<ParticleSystem>();
		}
	}
}

}
