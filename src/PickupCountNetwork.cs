/*
 * Recounts Pickup-tagged objects every frame into a static total that getPickups returns, and once
 * none remain makes the Exit-tagged object's box collider a trigger.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PickupCountNetwork : NetworkBehaviour {

	private static int pickups;

	private GameObject exit;

	// Use this for initialization
	void Start () {
		pickups = GameObject.FindGameObjectsWithTag("Pickup").Length;
		exit = GameObject.FindGameObjectWithTag("Exit");
	}
	
	// Update is called once per frame
	void Update () {
		pickups = GameObject.FindGameObjectsWithTag("Pickup").Length;
		Debug.Log(pickups);
		if(pickups == 0){
			if (!exit.GetComponent<BoxCollider>().isTrigger){
				exit.GetComponent<BoxCollider>().isTrigger = true;
			}
		}
	}

	public static int getPickups(){
		return pickups;
	}
}
