/*
 * Builds a grid maze at scene start, carves it with a randomized depth-first walk, and fills it
 * with an exit, the player, opponents, pickups and, past level one, a switch. Start must run
 * ErzeugeWand first. It sets initialPos, spawns the wall grid whose child order ErzeugeCells uses
 * to map walls to cells, and ends by carving the maze. ErzeugeBoden then reuses initialPos. The
 * standing walls and the floor tiles are next collected by tag for the spawn routines, and
 * ErzeugePickups stores the scene name that ErzeugeSchalter parses afterwards. The switch position
 * lives in a static field reached through static accessors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MazeNetwork : MonoBehaviour
{
	/// <summary>
	/// One maze cell: a visited flag for the carving walk plus references to its four wall objects,
	/// taken from the Maze wall children in ErzeugeCells.
	/// </summary>
	[System.Serializable]
	public class Cell
	{
		public bool visited;
		public GameObject North;
		public GameObject East;
		public GameObject West;
		public GameObject South;
	}

	public float wandLaenge = 1.0f;
	private Vector3 initialPos;
	private GameObject ClonedWaende;
	private GameObject ClonedBoden;

	public GameObject Wand;
	public GameObject Boden;
	public GameObject Exit;
	public GameObject Player;
	public GameObject Opponent;
	public GameObject Schalter;

	/// <summary>
	/// Row-major grid of x_size*y_size cells; index i lies in row i / x_size, and a step of x_size
	/// moves one row.
	/// </summary>
	public Cell[] cells;

	public int CurrentCell;
	public int x_size = 5;
	public int y_size = 5;

	private int totalCells;
	private int visitedCells;
	private bool generiert;
	private int currentNachbar;
	/// <summary>
	/// Cells the walk has left, in order; the list only grows, and bakingUp is a cursor that walks
	/// back through it when the current cell is stuck.
	/// </summary>
	private List<int> lastCells;
	private int bakingUp;
	/// <summary>
	/// Wall code chosen by getNachbar and read by Zerstoeren: 1 North, 2 East, 3 West, 4 South.
	/// </summary>
	private int WandZerstoeren;

	private Vector3 ExitPos;
	/// <summary>
	/// Static, so every instance shares it and it keeps its value across scene loads until set
	/// again.
	/// </summary>
	private static Vector3 SchalterPos;
	public Quaternion rotation;

	private Vector3 PlayerPos;
	private Vector3 PickupPos;
	private GameObject Camera;
	public GameObject pickup;
	public string LoadedLevel;

	private GameObject[] wall;
	private int arraySizeWall;
	private GameObject[] ground;
	private int arraySizeGround;

	void Awake()
    {
		//Initialize Network-Variables
        if (Network.isClient)
        {                
            // Clients resume processing of incoming network messages.
            Network.isMessageQueueRunning = true;
        }

        //If we're the server, spawn the player
        if (Network.isServer)
        {
            // Only the server spawns the NetworkManager's player prefab, at this object's position
            // and rotation, through the legacy Network API so peers receive it too.
            Network.Instantiate(UnityEngine.Networking.NetworkManager.singleton.playerPrefab, this.transform.position, this.transform.rotation, -1);
        }
    }   

	// Use this for initialization
	void Start () 
	{
		ErzeugeWand();
		ErzeugeBoden ();
		// FindGameObjectsWithTag returns only active objects, so walls deactivated while carving
		// are left out and the spawn code checks only standing walls.
		wall = GameObject.FindGameObjectsWithTag("Wall");
		ground = GameObject.FindGameObjectsWithTag ("Boden");
		arraySizeWall = wall.GetLength(0);
		arraySizeGround = ground.GetLength (0);
		// Opponents and pickups must follow the two Find calls because they read the wall and
		// ground arrays; ErzeugePickups must precede ErzeugeSchalter, which parses the LoadedLevel
		// it sets.
		ErzeugeGegner();
		ErzeugePickups ();
		ErzeugeSchalter ();
		// Deactivates the object referenced by Player; the copy made by Instantiate in
		// ErzeugeCells is a separate instance.
		Player.SetActive (false);
	}

	void ErzeugeSchalter()
	{
		int siLevel;

		// Level number is the text after the first underscore of the scene name, e.g. "Maze_3"
		// gives 3; with no underscore IndexOf yields -1 and the whole name is parsed.
		siLevel = int.Parse(LoadedLevel.Substring (LoadedLevel.IndexOf ("_") + 1));

		if(siLevel != 1)
		{
			// The float Random.Range includes its maximum, so with x_size 5 the x lies between 0
			// and 17.5.
			SchalterPos = new Vector3 (Random.Range (0, x_size * 3.5f), -1.9f, Random.Range (0, y_size * 3.5f));
			setSchalterPos (SchalterPos);
			Instantiate (Schalter, SchalterPos, Quaternion.identity);
		}
	}

	void ErzeugePickups()
	{
		int siLevel;

		LoadedLevel = SceneManager.GetActiveScene().name;
		siLevel = int.Parse(LoadedLevel.Substring (LoadedLevel.IndexOf ("_") + 1));

		Debug.Log("Level: " + siLevel);

        // One pickup per level number, so level 3 spawns three.
        for (int i = 0; i < siLevel; i++)
        {
			// Both bounds are ints, so the integer overload runs and excludes the upper bound:
			// x_size 5 gives whole numbers 0 to 19.
			float randPosX = Random.Range (0, x_size * 4);
			float randPosZ = Random.Range (0, y_size * 4);

			// Each wall is tested once in array order with exact float equality; a coordinate
			// equal to a wall's x or z shifts by 3, down when non-negative and up when negative,
			// and is then compared only against later walls.
			for (int j = 0; j < arraySizeWall; j++
			)
			{
				if (randPosX == wall [j].transform.position.x && randPosX >= 0) 
				{
					randPosX -= 3f;
				}

				if (randPosX == wall [j].transform.position.x && randPosX < 0)
				{
					randPosX += 3f;
				}
	
				if (randPosZ == wall [j].transform.position.z && randPosZ >= 0)
				{
					randPosZ -= 3f;
				}

				if (randPosZ == wall [j].transform.position.z && randPosZ < 0)
				{
					randPosZ += 3f;
				}
			}

			PickupPos = new Vector3(randPosX, 0.8f, randPosZ);
			Debug.Log("Pickup #" + (i+1) + " spawned at: " + PickupPos.ToString());
			Instantiate (pickup, PickupPos, Quaternion.identity);
		}
	}

	void ErzeugeGegner()
	{
		print ("ArraySizeGround: " + arraySizeGround);
		int siAnzahlGegner = 0;

		// Opponent count from the grid width: below 10 gives 1, 10 to 17 gives 2, 18 or more gives
		// 3.
		if (x_size < 10) {
			siAnzahlGegner = 1;
		}

		if (x_size >= 10 && x_size < 18) {
			siAnzahlGegner = 2;
		}

		if (x_size >= 18) {
			siAnzahlGegner = 3;
		}

		for (int i = 0; i < siAnzahlGegner; i++)
		{
			// The integer overload excludes its bound, so any ground tile index can be picked;
			// with no ground tiles the array access fails.
			int randomField = Random.Range (0, arraySizeGround);
			float randomFieldPosX = ground [randomField].transform.position.x;
			float randomFieldPosZ = ground [randomField].transform.position.z;
			print ("randomPosX: " + randomFieldPosX);
			print ("randomPosZ: " + randomFieldPosZ);

			// Only x is adjusted, by 2 units, when it equals a wall's x; z stays that of the
			// chosen tile.
			for (int j = 0; j < arraySizeWall; j++)
			{
				if (randomFieldPosX == wall [j].transform.position.x && randomFieldPosX >= 0) 
				{
					print("FirstIF >= 0");
					randomFieldPosX -= 2f;
				}

				if (randomFieldPosX == wall [j].transform.position.x && randomFieldPosX < 0)
				{
					print("SecondIF < 0");
					randomFieldPosX += 2f;
				}
			}

			// Height comes from the Opponent prefab's own y position; clones are named opponent0,
			// opponent1 and so on.
			Vector3 randomFieldPos = new Vector3 (randomFieldPosX, Opponent.transform.position.y, randomFieldPosZ);
			GameObject obj = Instantiate (Opponent, randomFieldPos, Quaternion.identity) as GameObject;
			obj.name = "opponent" + i;
		}
	}

	void ErzeugeWand()
	{
		ClonedWaende = new GameObject();
		ClonedWaende.name = "Maze";
		// -x_size / 2 is integer division, so with x_size 5 and wandLaenge 1 this gives -2 + 0.5 =
		// -1.5 on x, and likewise on z.
		initialPos = new Vector3((-x_size / 2) + (wandLaenge / 2), 0.0f, (-y_size / 2) + (wandLaenge / 2));
		Vector3 myPos = initialPos;
		GameObject tmp;		

		// First block: y_size rows of x_size+1 unrotated walls (30 for 5x5) at half-cell offsets;
		// ErzeugeCells reads these first children as East and West.
		for(int i = 0; i < y_size; i++)
		{ 
			for(int j = 0; j <= x_size; j++)
			{
				myPos = new Vector3(initialPos.x + (j * wandLaenge) - wandLaenge/2 , 0.0f, initialPos.z + (i * wandLaenge) - wandLaenge/2);
				tmp = Instantiate(Wand, myPos, Quaternion.identity) as GameObject;
				tmp.transform.parent = ClonedWaende.transform;
			}
		}

		// Second block: y_size+1 rows of x_size walls turned 90 degrees about Y (30 for 5x5),
		// added after the first block and used for South and North.
		for (int i = 0; i <= y_size; i++) 
		{
			for (int j = 0; j < x_size; j++) 
			{
				myPos = new Vector3 (initialPos.x + (j * wandLaenge), 0.0f, initialPos.z + (i * wandLaenge) - wandLaenge);
				tmp = Instantiate (Wand, myPos, Quaternion.Euler (0, 90, 0)) as GameObject;
				tmp.transform.parent = ClonedWaende.transform;
			}
		}

		// Called only after both blocks exist, because cell wiring indexes the children of
		// ClonedWaende.
		ErzeugeCells ();
	}

	void ErzeugeBoden()
	{
		ClonedBoden = new GameObject ();
		ClonedBoden.name = "Boden";

		GameObject tmp1;	
		Vector3 myPos1;

		// Same grid and offsets as the first wall block, two units lower, so ErzeugeWand must
		// already have set initialPos.
		for (int i = 0; i < y_size; i++) 
		{ 
			for (int j = 0; j <= x_size; j++) 
			{
				myPos1 = new Vector3 (initialPos.x + (j * wandLaenge) - wandLaenge/2 , -2f, initialPos.z + (i * wandLaenge) - wandLaenge/2);
				tmp1 = Instantiate(Boden, myPos1, Quaternion.identity) as GameObject;
				tmp1.transform.parent = ClonedBoden.transform;
			}
		}
	}

	void ErzeugeCells()
	{
		lastCells = new List<int>();
		lastCells.Clear ();

		totalCells = x_size * y_size;

		GameObject[] allWalls;
		int childrenCount = ClonedWaende.transform.childCount;
		allWalls = new GameObject[childrenCount];

		cells = new Cell[x_size * y_size];

		int vwallIndex = 0;
		int hwallIndex = 0;
		int cornerIndex = 0;

		// Children keep creation order, so the first (x_size+1)*y_size entries are the first wall
		// block.
		for (int i = 0; i < childrenCount; i++) 
		{
			allWalls [i] = ClonedWaende.transform.GetChild (i).gameObject;
		}

		for (int i = 0; i < cells.Length; i++) 
		{
			cells [i] = new Cell ();
			cells [i].East = allWalls [vwallIndex];
			// The second block starts at index (x_size+1)*y_size; in a 5x5 grid cell 0 takes South
			// index 30.
			cells [i].South = allWalls [hwallIndex + ((x_size + 1) * y_size)];

			// Ausgang erzeugen
			if (i == x_size-1) 
			{
				ExitPos = cells [i].South.transform.position;
				Destroy (cells [i].South);
				rotation = Quaternion.Euler (0.0f, 90.0f, 0.0f);
				Instantiate (Exit, ExitPos, rotation);
			}


			// vwallIndex normally steps by one per cell; each time cornerIndex reaches x_size it
			// steps by two and cornerIndex restarts.
			if (cornerIndex == x_size) 
			{
				vwallIndex += 2;
				cornerIndex = 0;
			} 
			else 
			{
				vwallIndex += 1;
			}

			cornerIndex += 1;
			hwallIndex += 1;

			cells [i].West = allWalls [vwallIndex];
			// hwallIndex was already incremented, so this lands x_size further into the second
			// block than South: cell 0 of a 5x5 grid gets North 35.
			cells [i].North = allWalls [hwallIndex + ((x_size + 1) * y_size) + x_size - 1];
		}

		// Fixed start position; the main camera is looked up and deactivated before the player is
		// spawned.
		PlayerPos = new Vector3 (-1.5f, 0.01f, 2.0f);
		Camera = GameObject.FindGameObjectWithTag ("MainCamera");
		Camera.SetActive (false);
		Instantiate (Player, PlayerPos, Quaternion.identity);

		// The maze is carved only now, once every cell holds its wall references.
		ErzeugeMaze();
	}

	void ErzeugeMaze()
	{
		// Loops until every cell is visited; passes where getNachbar only steps back change
		// nothing here, because the stale currentNachbar is already visited.
		while (visitedCells < totalCells) 
		{
			if (generiert) 
			{
				getNachbar ();

				if (!cells [currentNachbar].visited &&
				   cells [CurrentCell].visited) 
				{
					Zerstoeren ();
					cells [currentNachbar].visited = true;
					visitedCells += 1;
					lastCells.Add (CurrentCell);
					CurrentCell = currentNachbar; 

					if (lastCells.Count > 0) 
					{
						// bakingUp points at the newest entry, so a later dead end starts stepping
						// back from the cell just left.
						bakingUp = lastCells.Count - 1;
					}
				}				
			} 
			else 
			{
				// The first pass picks a random start cell.
				CurrentCell = Random.Range (0, totalCells);
				cells [CurrentCell].visited = true;
				visitedCells += 1;
				generiert = true;
			}
		}
	}

	void Zerstoeren()
	{
		// Only the current cell's wall object on the chosen side is deactivated; codes other than
		// 1 to 4, such as the initial 0, do nothing.
		switch (WandZerstoeren) 
		{
		case 1:
			cells [CurrentCell].North.SetActive (false); 
			break;

		case 2:
			cells [CurrentCell].East.SetActive (false); 
			break;

		case 3:
			cells [CurrentCell].West.SetActive (false); 
			break;

		case 4:
			cells [CurrentCell].South.SetActive (false); 
			break;	
		}
	}

	void getNachbar()
	{
		int count = 0;
		int[] unvisitedCell = new int[4];
		int[] closeWall = new int[4];

		int thisRow;

		// These four steps reduce to ((CurrentCell + 1) / x_size) * x_size with integer division:
		// with x_size 5, cells 4 and 5 both give 5, so the right check rejects the last cell of a
		// row and the left check the first.
		thisRow = (CurrentCell + 1) / x_size;
		thisRow = thisRow - 1;
		thisRow = thisRow * x_size;
		thisRow = thisRow + x_size;

		//same row wall to right
		if (CurrentCell + 1 < totalCells && 
		   (CurrentCell + 1 != thisRow) &&
		   !cells [CurrentCell + 1].visited) 
		{
			// The right neighbour is reached by opening this cell's West wall (code 3), the left
			// one by its East wall (code 2).
			unvisitedCell [count] = CurrentCell + 1;
			closeWall [count] = 3;
			count += 1;
		}

		//same row wall to left
		if (CurrentCell - 1 >= 0 && 
		   (CurrentCell != thisRow) &&
		   !cells [CurrentCell - 1].visited) 
		{
			unvisitedCell [count] = CurrentCell - 1;
			closeWall [count] = 2;
			count += 1;
		}

		//upperRow
		if (CurrentCell + x_size < totalCells &&
		   !cells [CurrentCell + x_size].visited) 
		{
			// Neighbours x_size apart are the next and previous rows, opened through North (1) and
			// South (4).
			unvisitedCell [count] = CurrentCell + x_size;
			closeWall [count] = 1;
			count += 1;
		}

		//lowerRow
		if (CurrentCell - x_size >= 0 &&
		   !cells [CurrentCell - x_size].visited) 
		{
			unvisitedCell [count] = CurrentCell - x_size;
			closeWall [count] = 4;
			count += 1;
		}

		// With no unvisited neighbour, step back through lastCells, down to the start cell at
		// index 0.
		if (count != 0) 
		{
			// Picks one of up to four unvisited neighbours at random, together with the wall code
			// at the same index.
			int tmp = Random.Range (0, count);
			currentNachbar = unvisitedCell [tmp];
			WandZerstoeren = closeWall [tmp];
		}
		else if (bakingUp >= 0) 
		{
			CurrentCell = lastCells [bakingUp];
			bakingUp -= 1;
		}		
	}

	/// <summary>
	/// Lets other code read the switch position without this instance; on level 1 it keeps its
	/// earlier value, Vector3.zero if never set.
	/// </summary>
	public static void setSchalterPos(Vector3 pos)
	{
		SchalterPos = pos;
	}

	public static Vector3 getSchalterPos()
	{
		return SchalterPos;
	}
}
