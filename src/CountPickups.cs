using UnityEngine;
using UnityEngine.UI;

public class CountPickups : MonoBehaviour {

	public int collected;
	public int totalPickupables; 
	private Text pickupText;
	private GameObject exit;

	/// <summary>
	/// Counters are reset before counting, so the total reflects only the pickups in the scene at
	/// Start.
	/// </summary>
	private void Start () 
	{
		// find game object Exit
		exit = GameObject.FindGameObjectWithTag ("Exit");
		// get Text Component on attached GameObject ("PickupCounter") where this script is used from
		pickupText = GetComponent<Text> ();
		if (pickupText == null) {
			Debug.LogError ("Komponente Text auf aktuellem GameObject nicht gefunden");
		}
		// set local variables
		collected = 0;
		totalPickupables = 0;
		// count all objects in the scene with the tag Pickup and subscribe to the OnPickup event
		CountAndSubscribeToAllOnPickupEvents ();
		// update collected counter displayed on gui
		UpdateText ();
	}

	/*
	 * Called when a Pickup of tag "Pickup" is collected
	 */
	private void CountPickupsOnCollecting()
	{
		collected += 1;

		UpdateText ();
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.C)) {
			Debug.Log ("Collected: " + collected);
			Debug.Log ("Total Pickups: " + totalPickupables);
		}



		// With no pickups in the scene, 0 == 0 and the exit opens at once. While isTrigger is
		// false, the exit's collider blocks the player.
		if (collected == totalPickupables) // if all items were collected, end level!
		{
			exit.GetComponent<BoxCollider>().isTrigger = true;
		}
		else { 
			exit.GetComponent<BoxCollider>().isTrigger = false;
		}
	}

	/*
	 * Updates the counter that is displayed in the gui
	 */
	public void UpdateText()
	{
		pickupText.text = collected.ToString () + " / " + totalPickupables.ToString ();
	}

	/*
	 * Sets up a subscription in the scripts attached to the GameObjects with the Tag "Pickup" present in the scene.
	 * Beforehand the total count of all objects with the tag Pickup is stored in a local variable.
	 */
	public void CountAndSubscribeToAllOnPickupEvents()
	{
		// Every tagged object counts toward the total, even one without a Pickupable script,
		// although only scripted ones raise OnPickup.
		GameObject[] pill = GameObject.FindGameObjectsWithTag ("Pickup");


		foreach (GameObject item in pill) {
			totalPickupables += 1;

			var pickupable = item.GetComponent<Pickupable>();
			if(pickupable == null)
			{
				Debug.LogError("Script 'Pickupable' bei GameObject mit Tag 'Pickup' nicht gefunden");
				continue;
			}

			pickupable.OnPickup += CountPickupsOnCollecting;
		}
	}
}
