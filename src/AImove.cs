using UnityEngine;
using System.Collections;

// Script direction AI
public class AImove : MonoBehaviour {
	/// <summary>
	/// Template for the start node; after Start it is reassigned to the scene instance found by
	/// name.
	/// </summary>
	public GameObject NodeStart;
	public GameObject NodeDestination;
	public GameObject Player;

	Vector3 randomPos ;

	GameObject[] ground;
	int arraySizeGround ;
	GameObject[] wall;
	int arraySizeWall ;

	RaycastHit seeOpp;
	Ray lookDirection;

	bool status = true;

	// Get ArraySize Wall and Ground, so we can calculate destination
	void Start () {
		wall = GameObject.FindGameObjectsWithTag ("Wall");
		arraySizeWall = wall.GetLength (0);
		ground = GameObject.FindGameObjectsWithTag ("Boden");
		arraySizeGround = ground.GetLength (0);
			// Create two nodes to move between
			for (int i = 0; i < 2; i++) {
				if (i % 2 == 0) {
					// Set the start position for AI to travel
					randomPos = transform.position;
					GameObject DestinationNode = Instantiate (NodeStart, randomPos, Quaternion.identity) as GameObject;
					// Create a unique identifier for each Enemy-Node
					DestinationNode.name = "nodeStart_" + gameObject.name;
				} else {
					// Set the destination position for AI to travel
					randomPos = destinationPos ();

					// Only one retry is made, so the second pick can still equal the start
					// position.
					if (randomPos == transform.position ) {
						randomPos = destinationPos ();
					}

					GameObject DestinationNode = Instantiate (NodeDestination, randomPos, Quaternion.identity) as GameObject;
					// Create a unique identifier for each Enemy-Node
					DestinationNode.name = "nodeDestination_" + gameObject.name;
				}
			}
	}

	// In this method we will look for random Position to destination
	Vector3 destinationPos ()
	{
		// Picks a ground tile at random; only its x and z are used, and y comes from the enemy.
		int random = Random.Range (0, arraySizeGround);

		// Get the x,z position of the destination Node
		float desX = ground [random].transform.position.x;
		float desZ = ground [random].transform.position.z;

		// on every iteration we check if desX --> the x-position of the destination node - equals the x position of the object called wall[w]- if so, we move it by two.
		// wall[w] is our current iteration we are pointing at.
		// W is 1 of our loop and will be executed until the last object of the array is a tag "wall"
		for (int w = 0; w < arraySizeWall; w++) {

			if (desX == wall [w].transform.position.x && desX >= 0) {
				desX -= 2;
			}

			if (desX == wall [w].transform.position.x && desX < 0) {
				desX += 2;
			}
		}
			
		randomPos = new Vector3 (desX, transform.position.y, desZ);
		Debug.Log ("Opponent destination: " + randomPos);
		return randomPos;
	}

	// Wait for the given time.....
	IEnumerator Wait(float waitTime)
	{
	
		yield return new WaitForSeconds (waitTime);

		// true means heading to the destination node, false means heading back to the start node.
		if (status == true) {
			// Start RayCast
			lookDirection = new Ray (transform.position, transform.TransformDirection (Vector3.forward));
			// This draws to the hit point of the previous raycast, because seeOpp is filled on the
			// next line.
			Debug.DrawLine (transform.position, seeOpp.point, Color.cyan);

			// Is the object in front of me a Player?
			if (Physics.Raycast (lookDirection, out seeOpp, 60) && seeOpp.collider.tag == "Player") {
				transform.GetComponent <NavMeshAgent> ().speed = 3.6f;
				transform.GetComponent <NavMeshAgent> ().destination = seeOpp.transform.position;
			}
			else {
				NodeDestination = GameObject.Find ("nodeDestination_" + gameObject.name);
				transform.GetComponent <NavMeshAgent> ().speed = 3.0f;
				transform.GetComponent <NavMeshAgent> ().destination = NodeDestination.transform.position; 
			}

			// The direction flips once x and z are within half a unit of the node's, as the agent
			// stops near it. Because status is changed here, the block below can also run in the
			// same call.
			if (Mathf.Abs (transform.position.x - NodeDestination.transform.position.x) < 0.5f) {
				if (Mathf.Abs (transform.position.z - NodeDestination.transform.position.z) < 0.5f) {
					status = false;
				}
			}	
		}

		if (status == false) {
			// Start RayCast
			lookDirection = new Ray (transform.position, transform.TransformDirection (Vector3.forward));
			Debug.DrawLine (transform.position, seeOpp.point, Color.cyan);
			if (Physics.Raycast (lookDirection, out seeOpp, 60) && seeOpp.collider.tag == "Player") {
				print ("Verfolgung aufgenommen");
				transform.GetComponent <NavMeshAgent> ().speed = 3.6f;
				transform.GetComponent <NavMeshAgent> ().destination = seeOpp.transform.position;
			} else {
				NodeStart = GameObject.Find ("nodeStart_" + gameObject.name);
				transform.GetComponent <NavMeshAgent> ().speed = 3.0f;
				transform.GetComponent <NavMeshAgent> ().destination = NodeStart.transform.position;
			}

			if (Mathf.Abs (transform.position.x - NodeStart.transform.position.x) < 0.5f) {
				if (Mathf.Abs (transform.position.z - NodeStart.transform.position.z) < 0.5f) {
					status = true;
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// A new coroutine starts every frame, and each one acts five seconds later.
		StartCoroutine(Wait(5));
	}
}
