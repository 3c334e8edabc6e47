/*
 * Moves a tagged object that enters this trigger to a destination along one axis after a delay. On
 * entry it turns off both this trigger and the destination's trigger, plays optional particle and
 * sound effects at both ends, and starts TeleportSeq. TeleportSeq turns the triggers back on once
 * it has moved the object or given up. Zenject supplies the AudioManager, and Awake fills in
 * missing references, so destination must be assigned before Awake runs.
 */
using System.Collections;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
	public class Teleport : MonoBehaviour
	{
		[Tooltip("Enable debug messages")]
		public bool debugOn;
		[Tooltip("The Collider2D that Triggers the teleport")]
		public Collider2D teleportCollider;
		[Tooltip("Teleport only GameObjects with this Tag")]
		public string detectionTag;
		[Tooltip("If true will teleport the Parent GameObject")]
		public bool detectAndTeleportParent;
		[Tooltip("Destination trasform to teleport to")]
		public Transform destination;
		[Tooltip("Apply offset on teleportation")]
		public Vector2 teleportOffset;
		[Tooltip("Delay before teleporting")]
		public float teleportDelay;
		[Range(0.1f, 0.9f)]
		public float brakeMultiplier;
		public Orientation orientation;
		
		[Tooltip("Enable Activation Particle effect")]
		public bool playActivationEffect;
		[Tooltip("Enable Activation Particle effect to destination")]
		public bool playActivationEffectOnDestination;
		public float destinationEffectDelay;
		[Tooltip("Activation effects parent")]
		public Transform activationEffectParent;
		[Tooltip("Activation Particle prefab to be instantiated when the Teleport is activated")]
		public GameObject activationParticlePrefab;
		[Tooltip("AudioClip to be played from AudioManagar upon Teleport activation")]
		public AudioClip sfxActivation;
		
		Collider2D destinationCollider;
		Rigidbody2D rigidBody;

		AudioManager audioManager;

		[Inject]
		public void Construct(AudioManager audioManager)
		{
			this.audioManager = audioManager;
		}
		private void Awake() {
			CheckReferences();
		}

		/// <summary>
		/// Only colliders whose tag equals detectionTag start a teleport; turning the triggers off
		/// first stops either end from picking the object up again while the delay runs.
		/// </summary>
		private void OnTriggerEnter2D(Collider2D collision) {

			if (!collision.gameObject.CompareTag(detectionTag)){
				return;
			}
			SetTriggers(false);
			PlayActivationEffects(collision);

			StartCoroutine(TeleportSeq(teleportDelay, collision));
		}

		public void PlayActivationEffects(Collider2D collision){
			
			var direction = Tools.RelativeDirection(transform, collision.transform, orientation);
			
			if (playActivationEffect){
				ShowActivationParticle(direction);
			}
			// The destination's Teleport, if it has one, shows its particle rotated by the
			// inverted direction, so the exit effect faces the other way.
			if (playActivationEffectOnDestination){
				
				var teleport = destination.GetComponentInChildren<Teleport>();
		
				if (teleport != null){
					teleport.ShowActivationParticle(direction.Invert());
				}
			}
		}

		public void ShowActivationParticle(Direction direction)
		{
			// Without a prefab or parent nothing is shown, and the sound is skipped as well.
			if (activationParticlePrefab == null || activationEffectParent == null) return;

			var instance = GameObject.Instantiate(activationParticlePrefab, activationEffectParent);
			instance.transform.RotateByDirection(direction);

			if (audioManager != null && sfxActivation != null){
				audioManager.PlayEffectImmediately(sfxActivation, true);
			}
		}

		IEnumerator TeleportSeq(float startDelay, Collider2D collision)
		{
			yield return new WaitForSeconds(startDelay);

			// The collider may be destroyed during the delay; in that case the triggers are
			// restored and nothing moves.
			if (collision == null){
				SetTriggers(true);
				yield break;
			}

			// With detectAndTeleportParent, the parent must also carry detectionTag and supplies
			// the Rigidbody2D; a missing parent aborts the teleport.
			if (detectAndTeleportParent){
				var parent = collision.transform.parent;

				if (parent == null){
					SetTriggers(true);
					yield break;
				}
				rigidBody = parent.GetComponent<Rigidbody2D>();

				if (parent.CompareTag(detectionTag)){
					TeleportTransform(parent);
				}
			}
			else
			{
				rigidBody = collision.GetComponent<Rigidbody2D>();

				if (collision.CompareTag(detectionTag)){
					TeleportTransform(collision.transform);
				}
			}
			SetTriggers(true);
			
		}
		
		private void OnTriggerExit2D(Collider2D collision) {
		}

		void SetTriggers(bool enable){

			if (teleportCollider != null){
				teleportCollider.isTrigger = enable;
			}
			if (destinationCollider != null){
				destinationCollider.isTrigger = enable;
			}
		}

		void TeleportTransform(Transform detectedTransform){

			// Zeroing velocity keeps the object from carrying its entry speed out of the
			// destination.
			if (rigidBody != null){
				rigidBody.velocity = Vector2.zero;
			}
			else
			{
				Debug.Log(detectedTransform.name + " RigidBody is null");
			}
			// Only one axis changes. Horizontal with destination x 10, offset x 1.5 and the object
			// at (2, 3) gives (11.5, 3); vertical replaces y in the same way; any other
			// orientation puts the object at the origin. Assigning a Vector2 sets z to 0.
			detectedTransform.position = (orientation == Orientation.horizontal) ? new Vector2(destination.position.x + teleportOffset.x, detectedTransform.position.y) : 
						(orientation == Orientation.vertical) ? new Vector2(detectedTransform.position.x, destination.position.y + teleportOffset.y) : Vector2.zero;

			if (debugOn){
				Debug.Log("Teleport position: " + detectedTransform.position);
			}
		}
		
		void CheckReferences()
		{
			if (teleportCollider == null){
				teleportCollider = GetComponentInChildren<Collider2D>();
			}
			
			destinationCollider = destination.GetComponentInChildren<Collider2D>();

			if (activationEffectParent == null){
				activationEffectParent = transform;
			}
		}
	}
}
