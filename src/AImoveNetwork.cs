using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AImoveNetwork : NetworkBehaviour
{

public GameObject Node;			// refrenz auf das Node welche der Gegner anlaufen soll
public GameObject Player;		// Variable wird gefüllt mit dem Spieler

GameObject [] opponents;	// ein Array für die Gegner um mehrere Gegner zu können
int oppCount;
Vector3 randomPos;				// Zufällige Position welche generiert wird 
bool[] status;				// je Gegner: true -> zum Endpunkt, false -> zurück zum Startpunkt
GameObject [] ground;	// ein Array für den Boden
int arraySizeGround;
GameObject [] wall;		// ein Array für die Wände
int arraySizeWall;
RaycastHit seeOpp;			
Ray lookDirection;
GameObject[] nodes;


    // Use this for initialization
	void Start () 
	{
		
		// wir suchen in unserer Scene alle Gegenstände mit dem Tag -> "opponent"
		opponents = GameObject.FindGameObjectsWithTag("opponent");
		oppCount = opponents.GetLength(0);
		print("oppCount =" + oppCount);
		status = new bool[oppCount];
		for(int i = 0; i < oppCount; i++)
		{
			status[i] = true;
		}

		// wir suchen in unserer Scene alle Gegenstände mit dem Tag -> "Wall"
		wall = GameObject.FindGameObjectsWithTag("Wall");
		arraySizeWall = wall.GetLength(0);

		// wir suchen in unserer Scene alle Gegenstände mit dem Tag -> "Boden"
		ground = GameObject.FindGameObjectsWithTag("Boden");
		arraySizeGround = ground.GetLength(0);

		// Endpunkte werden generiert und Startpunkt wird gesetzt
		for (int i = 0; i < oppCount * 2; i++) 
		{
			// Opponent k gets node 2k, a start node at the enemy, and node 2k+1, a random
			// destination. The loop index is part of the node name, and Wait finds nodes by these
			// names, e.g. "nodeDestination1".
			if(i % 2 == 0)
			{
				randomPos = opponents[i / 2].transform.position;
				GameObject thenode = Instantiate(Node, randomPos, Quaternion.identity) as GameObject;
				thenode.name = "nodeStart" + i;
			}
			else
			{
				randomPos = destinationPos();
				// A single redraw when the point equals the start; the second draw is not checked.
				if(randomPos == opponents[i / 2].transform.position)
				{
					randomPos = destinationPos();
				}
				GameObject thenode = Instantiate(Node, randomPos, Quaternion.identity) as GameObject;
				thenode.name = "nodeDestination" + i;
			}
		}
		nodes = GameObject.FindGameObjectsWithTag("node");
	}
    
	Vector3 destinationPos()
	{
		// es wird eine zufällige zahl zwischen 0 und arraySizeGround-1 gezogen
		int randomGround = Random.Range(0, arraySizeGround);
		float randomPosX = ground[randomGround].transform.position.x;
        float randomPosZ = ground[randomGround].transform.position.z;
		print("randomPosX: " + randomPosX);
		print("randomPosZ: " + randomPosZ);

		// die generierten x-Koordinaten werden angepasst damit das Node nicht in einer Wand gespawnt wird
		for(int i = 0; i < arraySizeWall; i++)
		{
			// A point exactly on a wall's x moves 2 units toward x = 0, e.g. 10 becomes 8 and -4
			// becomes -2.
			if(randomPosX == wall[i].transform.position.x && randomPosX >= 0) 
            {
                    randomPosX = randomPosX - 2;
            }
			if(randomPosX == wall[i].transform.position.x && randomPosX < 0) 
            {
                    randomPosX = randomPosX + 2;
            }
		}
		
        // The height comes from this object, not from the floor tile.
        randomPos = new Vector3(randomPosX, transform.position.y, randomPosZ);
		return randomPos;
	}

	IEnumerator Wait(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        
		// wenn die Route von Start- zu Endpunkt angelaufen wird
        for(int i = 0; i < oppCount; i++)
        {
			if(status[i] == true)
			{
				lookDirection = new Ray(opponents[i].transform.position, opponents[i].transform.TransformDirection(Vector3.forward));
				// seeOpp still holds the previous raycast hit, so the cyan line shows the last
				// result.
				Debug.DrawLine(opponents[i].transform.position, seeOpp.point, Color.cyan);

				// Only the first hit within 60 units counts, so a wall in front of the player
				// blocks the chase. Chase speed is 3.6 against a patrol speed of 3.
				if(Physics.Raycast(lookDirection , out seeOpp, 60) && seeOpp.collider.tag == "Player")
				{
					opponents[i].transform.GetComponent<NavMeshAgent>().speed = 3.6f;
					opponents[i].transform.GetComponent<NavMeshAgent>().destination = seeOpp.transform.position;
				}
				else
				{
					Node = GameObject.Find("nodeDestination" + (2 * i + 1));
					opponents[i].transform.GetComponent<NavMeshAgent>().speed = 3f;
					opponents[i].transform.GetComponent<NavMeshAgent>().destination = Node.transform.position;
				}

				// die Gegner-Position + Destinationnode-Position werden verglichen (auf eine halbe
				// Einheit genau, da der Agent nur nahe am Node anhält)
				if(Mathf.Abs(opponents[i].transform.position.x - Node.transform.position.x) < 0.5f && Mathf.Abs(opponents[i].transform.position.z - Node.transform.position.z) < 0.5f)
				{

					status[i] = false;		// das Node wird geändert -> wird ein anderes Node angelaufen
				};            
			}
        }

		// die Gegner sollen die Route auch wieder zurücklaufen 
		for(int i = 0; i < oppCount; i++)
		{
			if(status[i] == false)
			{
				lookDirection = new Ray(opponents[i].transform.position, opponents[i].transform.TransformDirection(Vector3.forward));
				Debug.DrawLine(opponents[i].transform.position, seeOpp.point, Color.cyan);

				if(Physics.Raycast(lookDirection , out seeOpp, 60) && seeOpp.collider.tag == "Player")
				{
					opponents[i].transform.GetComponent<NavMeshAgent>().speed = 3.6f;
					opponents[i].transform.GetComponent<NavMeshAgent>().destination = seeOpp.transform.position;
				}
				else
				{
					Node = GameObject.Find("nodeStart" + (2 * i));
					opponents[i].transform.GetComponent<NavMeshAgent>().speed = 3f;
					opponents[i].transform.GetComponent<NavMeshAgent>().destination = Node.transform.position;
				}

				// die Gegner-Position + Destinationnode-Position werden verglichen
				if(Mathf.Abs(opponents[i].transform.position.x - Node.transform.position.x) < 0.5f && Mathf.Abs(opponents[i].transform.position.z - Node.transform.position.z) < 0.5f)
				{
					status[i] = true;		// das Node wird geändert -> wird ein anderes Node angelaufen
				};	
			}
		}
    }

	// Update is called once per frame
	void Update ()
	{
		// A new coroutine starts every frame and each acts once after 5 seconds, so from then on
		// the route and chase decisions run every frame with a 5 second delay.
		StartCoroutine(Wait(5));
	}

	void UNetVersion()
	{

	}
	 public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
		// Returning false tells UNet nothing was written.
        return false;
    }

	 public override void OnDeserialize(NetworkReader reader, bool initialState)
	 {
		
	 }
}
