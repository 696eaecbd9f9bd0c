/*
 * Raises OnPickup when a collider tagged Player enters this object's trigger, and Start subscribes
 * DestroyThis, so each pickup destroys its own game object by default.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PickupableNetwork : NetworkBehaviour {

	public delegate void OnPickupEvent();
	public event OnPickupEvent OnPickup;

	// Use this for initialization
	void Start () {
		OnPickup += DestroyThis;
	}

	void OnTriggerEnter(Collider other) {
		if (IsInContactWithPlayer(other)) {
			TriggerOnPickupEvent();
		}
	}

	void TriggerOnPickupEvent() {
		if(OnPickup != null) {
			OnPickup();
		}
	}

	bool IsInContactWithPlayer(Collider other) {
		return other.tag == "Player";
	}

	void DestroyThis() {
		Destroy(gameObject);
	}
}
