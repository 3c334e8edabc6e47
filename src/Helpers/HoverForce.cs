/*
 * Gives a Rigidbody2D a random impulse of up to radius in strength each time more than coolDown
 * seconds have passed, while active is set and the injected StateManager reports the game as in
 * progress.
 */
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Template.Helpers {

public class HoverForce : MonoBehaviour {
	public  Rigidbody2D rigidBody;
	public  bool        active;
	public  float       radius;
	public  float       hoverSpeed;
	public  float       coolDown;
	private float coolDownCounter;
	private Vector2 targetPoint;

	private StateManager stateManager;

	[Inject]
	public void Construct(StateManager stateManager) {
		this.stateManager = stateManager;
	}

	void Awake() {
		CheckReferences();
	}

	void OnEnable() {
		// Resets the counter, so the first impulse comes a full coolDown after enabling.
		TargetNewPoint();
	}

	void Update() {
		if (active && stateManager.InGame()) {
			if (coolDownCounter > coolDown) {
				AddForce();
				coolDownCounter = 0;
			}
			else {
				// Time accumulates only while active and in game, so pauses do not count toward
				// the next impulse.
				coolDownCounter += Time.deltaTime;
			}
		}
	}

	void AddForce() {
		rigidBody.AddForce(Random.insideUnitCircle * radius, ForceMode2D.Impulse);
	}

	void MoveToPoint() {
		transform.position = Vector3.Lerp(transform.position, targetPoint, Time.deltaTime * hoverSpeed);
		coolDownCounter    += Time.deltaTime;
	}

	void TargetNewPoint() {
		coolDownCounter = 0;
		targetPoint     = (Vector2) transform.position + Random.insideUnitCircle * radius;
	}

	private void CheckReferences() {
		if (rigidBody == null) {
			rigidBody = GetComponent<Rigidbody2D>();
		}
	}
}

}
