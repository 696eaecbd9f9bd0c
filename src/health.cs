using UnityEngine;
using System.Collections;
using UnityEngine.UI;//need to access UI for text object

/// <summary>
/// Tracks lives for the player object; being hit by an "opponent" costs a life, resets position and
/// pickups, then grants a short grace period.
/// </summary>
public class health : MonoBehaviour {

	public int healthPoints= 3;
	private int healthPointsStart;
	private Vector3 startPosition;
	private Text healthText;
	private Text pickupText;
	public GameObject pickup; //pickup prefabs
	private GameObject[] pickups; //will hold the start pickups
	private int countPickups;
	private int level;
	private Vector3[] pickupStarts;
	private CountPickups pickupScript;
	private InfoPanel infoScript;
	private bool invisible;
	private GameObject redScreen;
	public RawImage live1;
	public RawImage live2;
	public RawImage live3;

	private float originalSpeed;

	//coroutine to return to the main menu after three seconds
	IEnumerator loadMainMenuAfter3Seconds() {
		yield return new WaitForSeconds(3); //wait for 3 seconds
		Application.LoadLevel("MainMenu"); // load main menu scene
	}

	//coroutine to change invisible variable after 5s
	IEnumerator changeVisibleAfter5Seconds() {
		yield return new WaitForSeconds(5); //wait for 5 seconds
		invisible = false;
	}

	//coroutine to use at start of game - for avoiding collisions detection at game start
	IEnumerator invisibilityAtLevelStart() {
		
		yield return new WaitForSeconds(10); //wait for 10 seconds
		
		invisible = false;
		
	}

	// Use this for initialization
	void Start () {
		
		//get ref to counter
		infoScript = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanel>();
		pickupScript = GameObject.FindGameObjectWithTag("PickupContent").GetComponent<CountPickups>();
		pickups = GameObject.FindGameObjectsWithTag("Pickup");
		redScreen = GameObject.FindGameObjectWithTag("RedScreen");
		originalSpeed = this.GetComponent<PlayerControllerScript>().walkSpeed;

		// Level number is the text after the first underscore in the scene name, e.g. "Level_4"
		// gives 4; a name without a number makes int.Parse throw.
		level = int.Parse(Application.loadedLevelName.Substring(Application.loadedLevelName.IndexOf("_") + 1));

		invisible = true;

		// Sized by the level number, so the scene must hold no more pickups than that number or
		// the loop below overruns.
		pickupStarts = new Vector3[level];


		countPickups = pickups.Length;
		for(int i=0; i < countPickups; i++) {
			pickupStarts[i] = pickups[i].transform.position;
		}

		startPosition = gameObject.transform.position;

		// Kept so the starting life count is known after healthPoints drops.
		healthPointsStart = healthPoints;

		UpdateText();//to show remaining lives at game start

		StartCoroutine(invisibilityAtLevelStart());

		redScreen.SetActive(false);

	}

	/// <summary>
	/// Runs as a coroutine so the three-second busted pause can happen inside the collision
	/// handler.
	/// </summary>
	IEnumerator OnCollisionEnter(Collision collisionInfo) {
		
		// While invisible is true, collisions with opponents are ignored entirely.
		if(collisionInfo.collider.tag == "opponent" && invisible == false) {
			
			healthPoints--;
			print("Got You - Lose Energy!!!");
			print("Healthpoints: " + healthPoints);

			if(healthPoints > 0) {
				
				// Pickups are only rebuilt if some were collected; untouched ones stay in place.
				if(pickupScript.collected > 0) {
					foreach(GameObject g in GameObject.FindGameObjectsWithTag("Pickup"))
						Destroy(g);

					for(int i=0; i < countPickups; i ++) {
						Instantiate(pickup, pickupStarts[i], Quaternion.identity);
					}
					
					// New instances need resubscribing before the counter is reset to the level
					// number.
					pickupScript.CountAndSubscribeToAllOnPickupEvents();
					pickupScript.collected=0;
					pickupScript.totalPickupables = level;
					pickupScript.UpdateText();
					
				}
				
				redScreen.SetActive(true);
				
				infoScript.ShowMessage("BUSTED!", true);
				
				// Speed zero freezes the player during the red screen; originalSpeed restores it
				// afterwards.
				transform.GetComponent<PlayerControllerScript>().walkSpeed = 0f;
				
				//reset player's position
				transform.position = startPosition;
				//reset health display
				UpdateText();
				
				// No further contact counts during the red screen and the 5 s after it.
				invisible = true;
				
				yield return new WaitForSeconds(3);
				
				redScreen.SetActive(false);
				
				infoScript.ShowMessage("NEXT TRY!", true);
				
				transform.GetComponent<PlayerControllerScript>().walkSpeed = originalSpeed;
				
				StartCoroutine(changeVisibleAfter5Seconds());
			}
			else {
				infoScript.ShowMessage("GAME OVER!", false);				
				StartCoroutine(loadMainMenuAfter3Seconds());//allow 3 seconds to read message
			}
		}
	}

	//method updates the life icons visually
	void UpdateText() {
		// Only icons for 2 and 1 lives are hidden; at 0 the game ends instead.
		if(healthPoints == 2)
		{
			live1.enabled = false;
		}
		if(healthPoints == 1)
		{
			live2.enabled = false;
		}
	}

}
