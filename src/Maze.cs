/*
 * Builds a grid maze when the scene starts and then fills it with objects. Start creates a wall
 * for every cell edge and binds each Cell to its four wall objects by child order. It then carves
 * passages with a random walk that backtracks and hides shared walls, lays ground tiles, and
 * places opponents, pickups, switches and dark ways. CreateMaze, getNeighbour and
 * DestroyExtraWalls share the carving state: CurrentCell, currentNeighbour, lastCells, bakingUp
 * and WallDestroyStatus. The call order in Start matters, because the placement methods read the
 * wall and ground arrays gathered before them, and CreateSwitches parses LoadedLevel, which
 * CreatePickups sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Random = UnityEngine.Random; 

public class Maze : MonoBehaviour
{
    /// <summary>
    /// One grid cell. visited marks it as reached by the carving walk. The four fields hold wall
    /// objects that two neighbouring cells can share: in a 5-wide grid, cell 0's West and cell 1's
    /// East are both wall 1, so hiding it opens the passage for both. The numbers beside the fields
    /// are the WallDestroyStatus codes that select each wall.
    /// </summary>
    [Serializable]
    public class Cell
    {
        public bool visited;
        public GameObject North;//1
        public GameObject East;//2
        public GameObject West;//3
        public GameObject South;//4
    }

    public GameObject Wall;
    public GameObject GroundTile;
    public GameObject Exit;
    public GameObject Player;
    public GameObject Opponent;
    public GameObject Switch;
    public GameObject DarkWay;
    /// <summary>
    /// A non-zero value makes the layout repeatable; zero leaves Unity's random state as it is.
    /// </summary>
    public int seeding = 0;

    private Vector3 initialPos;
    private GameObject ClonedWalls;
    private GameObject ClonedGroundTile;

    /// <summary>
    /// Distance between neighbouring wall positions; x_size is cells per row and y_size is the
    /// number of rows.
    /// </summary>
    public float wallLength = 1.0f;
    public int x_size = 5;
    public int y_size = 5;
    public Cell[] cells;
    /// <summary>
    /// Index of the cell the walk is carving from, computed as row * x_size + column.
    /// </summary>
    public int CurrentCell = 0;
    private int totalCells;
    private int visitedCells = 0;
    private bool generated = false;
    private int currentNeighbour = 0;
    /// <summary>
    /// Cells the walk has stepped away from, in order; bakingUp indexes into this list when
    /// backtracking.
    /// </summary>
    private List<int> lastCells;
    private int bakingUp = 0;
    /// <summary>
    /// Code from 1 to 4, chosen by getNeighbour, that tells DestroyExtraWalls which wall of
    /// CurrentCell to hide.
    /// </summary>
    private int WallDestroyStatus;

    private Vector3 ExitPos;
    /// <summary>
    /// Static, so every Maze instance sees the position of the most recently spawned switch through
    /// getSwitchPos.
    /// </summary>
    private static Vector3 SwitchPos;
    public Quaternion rotation;
    private Vector3 PlayerPos;
    private Vector3 PickupPos;
    private GameObject Camera;
    public GameObject pickup;

    public string LoadedLevel;
    private GameObject[] wallArray;
    private int arraySizeWall;
    private GameObject[] ground;
    private int arraySizeGround;
    /// <summary>
    /// Counts the tiles made by CreateGroundTiles; CreateSwitches derives its switch count from
    /// this value.
    /// </summary>
    private int AmountGroundTiles = 0;
    private List<Vector3> switchPositions;
    private List<Vector3> collectiblePositions;
    private List<Vector3> opponentPositions;

    void Start()
    {
        // The seed is applied before anything is drawn, so it sets the whole layout.
        if (seeding != 0)
        {
            Random.seed = seeding;
        }

        // CreateWalls also builds the cells, carves the maze and spawns the exit and the player.
        CreateWalls();
        CreateGroundTiles();
        // FindGameObjectsWithTag returns only active objects, so walls hidden by the carving are
        // not in wallArray.
        wallArray = GameObject.FindGameObjectsWithTag("Wall");
        ground = GameObject.FindGameObjectsWithTag("Boden");
        Debug.Log("Ground length: " + ground.Length);
        arraySizeWall = wallArray.GetLength(0);
        arraySizeGround = ground.GetLength(0);
        CreateOpponents();
        CreatePickups();
        CreateSwitches();
        createDarkWays();
    }

    private void CreateSwitches()
    {
        // Takes the text after the first underscore of the scene name, so "level_3" gives 3;
        // int.Parse throws if that text is not a number.
        int loadedLevel = int.Parse(LoadedLevel.Substring(LoadedLevel.IndexOf("_") + 1));

        // This is 2% of the ground tiles, and the loop runs while i is below it. For example, 30
        // tiles (5x5) give 0.6 and one switch, and 60 tiles give 1.2 and two switches.
        float amountSwitches = (0.02f) * AmountGroundTiles;

        switchPositions= new List<Vector3>();

        for (int i = 0; i < amountSwitches; i++)
        {

            // Level 1 gets no switches: the loop still runs but spawns nothing.
            if (loadedLevel != 1)
            {
                // Floats in [0, size * 3.5] on x and z; this range does not depend on initialPos.
                SwitchPos = new Vector3(Random.Range(0, (x_size * 3.5f)), -1.9f, Random.Range(0, (y_size * 3.5f)));

                if (switchPositions.Count == 0)
                {
                    switchPositions.Add(SwitchPos);
                }
                else
                {
                    // Each earlier switch within 5 units causes one fresh roll. The new roll is
                    // compared only with the entries after the one that caused it.
                    foreach (Vector3 pos in switchPositions)
                    {
                        if (Vector3.Distance(pos, SwitchPos) <= 5.0f)
                        {
                            SwitchPos = new Vector3(Random.Range(0, (x_size * 3.5f)), -1.9f, Random.Range(0, (y_size * 3.5f)));
                            Debug.Log("Repositioning Switch");
                        }
                    }
                    switchPositions.Add(SwitchPos);
                }
                // Stores the position in the static field, so getSwitchPos returns the last switch
                // spawned.
                setSwitchPos(SwitchPos);
                Instantiate(Switch, SwitchPos, Quaternion.identity);
                Debug.Log("Switch #"+(i+1)+" spawned at: " + SwitchPos);
            }
        }
    }

    private void CreatePickups()
    {
        collectiblePositions = new List<Vector3>();

        // LoadedLevel is assigned here and read again later by CreateSwitches.
        LoadedLevel = Application.loadedLevelName;
        int loadedLevel = int.Parse(LoadedLevel.Substring(LoadedLevel.IndexOf("_") + 1));
        Debug.Log("Level: "+ loadedLevel);
        
        // One pickup per level number, so level 3 spawns three.
        for (int i = 0; i < loadedLevel; i++)
        {
            // Both bounds are ints, so the integer overload returns a whole number from 0 to size
            // * 4 - 1.
            float xPos = Random.Range(0, (x_size*4));
            float zPos = Random.Range(0, (y_size*4));

            // Walls are checked in array order. Each wall whose x (or z) equals the current value
            // shifts that value by 3: toward positive when it is negative, toward negative
            // otherwise. Over the loop, one value can move more than once.
            for (int j = 0; j < arraySizeWall; j++)
            {
                if (xPos == wallArray[j].transform.position.x && xPos >=0)
                {
                    xPos -= 3;
                }
                if (xPos == wallArray[j].transform.position.x && xPos < 0)
                {
                    xPos += 3;
                }
                if (zPos == wallArray[j].transform.position.z && zPos >= 0)
                {
                    zPos -= 3;
                }
                if (zPos == wallArray[j].transform.position.z && zPos < 0)
                {
                    zPos += 3;
                }
            }
            
            PickupPos = new Vector3(xPos, 0.8f, zPos);

            if (collectiblePositions.Count == 0)
            {
                collectiblePositions.Add(PickupPos);
            }
            else
            {
                foreach (Vector3 pos in collectiblePositions)
                {
                    if (Vector3.Distance(pos, PickupPos) <= 5.0f)
                    {
                        PickupPos = new Vector3(xPos, 0.8f, zPos);
                        Debug.Log("Repositioning Pickup");
                    }
                }
                collectiblePositions.Add(PickupPos);
            }

            Instantiate(pickup, PickupPos, Quaternion.identity);
            Debug.Log("Pickup #" + (i + 1) + " spawned at: " + PickupPos);
        }
    }

    private void CreateOpponents()
    {

        print("ArraySizeGround: " + arraySizeGround);

        int amountOpponents = 0;
        // Opponent count by row width: 5 or less gives 0, 6 to 9 gives 1, 10 to 17 gives 2, and 18
        // or more gives 3.
        if (x_size <= 5)
        {
            amountOpponents = 0;
        }
        if (x_size > 5 && x_size < 10)
        {
            amountOpponents = 1;
        }
        if (x_size >= 10 && x_size < 18)
        {
            amountOpponents = 2;
        }
        if (x_size >= 18)
        {
            amountOpponents = 3;
        }

        // Multiplayer scenes always get exactly one opponent, whatever the grid size.
        if (Application.loadedLevelName.Contains("multiplayer"))
        {
            amountOpponents = 1;
        }

        for (int i = 0; i < amountOpponents; i++)
        {
            // Any ground tile can be picked. With zero ground tiles, index 0 throws.
            int randomGround = Random.Range(0, arraySizeGround);
            float randomPosX = ground[randomGround].transform.position.x;
            float randomPosZ = ground[randomGround].transform.position.z;
            print("randomPosX: " + randomPosX);
            print("randomPosZ: " + randomPosZ);

            // Only x is nudged, by 2 for each wall whose x equals the current value. Ground tiles
            // use the same x formula as the unrotated walls, so a tile's x can match an active
            // wall.
            for (int j = 0; j < arraySizeWall; j++)
            {
                if (randomPosX == wallArray[j].transform.position.x && randomPosX >= 0)
                {
                    randomPosX -= 2;
                }
                if (randomPosX == wallArray[j].transform.position.x && randomPosX < 0)
                {
                    randomPosX += 2;
                }
            }
            opponentPositions = new List<Vector3>();
            // Height comes from the Opponent prefab's own position.
            Vector3 opponentPosition = new Vector3(randomPosX, Opponent.transform.position.y, randomPosZ);

            if (opponentPositions.Count == 0)
            {
                opponentPositions.Add(opponentPosition);
            }
            else
            {
                foreach (Vector3 pos in opponentPositions)
                {
                    if (Vector3.Distance(pos, PickupPos) <= 10.0f)
                    {
                        randomPosX = ground[randomGround].transform.position.x;
                        randomPosZ = ground[randomGround].transform.position.z;
                        opponentPosition = new Vector3(randomPosX, 0.8f, randomPosZ);
                        Debug.Log("Repositioning Opponent");
                    }
                }
                opponentPositions.Add(opponentPosition);
            }

            GameObject opponent = Instantiate(Opponent, opponentPosition, Quaternion.identity) as GameObject;
            // Names run opponent0, opponent1, and so on, in spawn order.
            opponent.name = "opponent" + i;
        }
    }

    private void createDarkWays()
    {
        int amountDarWays = 0;
        // Dark way count by row width: 5 or less gives 0, 6 to 7 gives 1, 8 to 9 gives 2, 10 to 13
        // gives 3, 14 to 17 gives 4, 18 to 22 gives 5, and 23 or more gives 6.
        if (x_size <= 5)
        {
            amountDarWays = 0;
        }
        if (x_size > 5 && x_size < 8)
        {
            amountDarWays = 1;
        }
        if (x_size >= 8 && x_size < 10)
        {
            amountDarWays = 2;
        }
        if (x_size >= 10 && x_size < 14)
        {
            amountDarWays = 3;
        }
        if (x_size >= 14 && x_size < 18)
        {
            amountDarWays = 4;
        }
        if (x_size >= 18 && x_size < 23)
        {
            amountDarWays = 5;
        }
        if (x_size >= 23)
        {
            amountDarWays = 6;
        }

        for (int i = 0; i < amountDarWays; i++)
        {
            // Tiles are picked independently, so two dark ways can land on the same tile.
            int randomGround = Random.Range(0, arraySizeGround);
            float randomPosX = ground[randomGround].transform.position.x;
            float randomPosZ = ground[randomGround].transform.position.z;
            print("randomPosX: " + randomPosX);
            print("randomPosZ: " + randomPosZ);

            Vector3 darkWayPosition = new Vector3(randomPosX, DarkWay.transform.position.y, randomPosZ);

            GameObject dark = Instantiate(DarkWay, darkWayPosition, Quaternion.identity) as GameObject;
            dark.name = "darkWay" + i;
        }
    }

    void CreateWalls()
    {
        ClonedWalls = new GameObject();
        ClonedWalls.name = "Maze";

        // Integer division truncates toward zero. For x_size 5 and wallLength 1, -5 / 2 is -2, so
        // initialPos.x is -1.5; z works the same way with y_size.
        initialPos = new Vector3((-x_size / 2) + wallLength / 2, 0, (-y_size / 2) + wallLength / 2);
        Vector3 myPos = initialPos;
        GameObject tempWall;

        //Left Right Wall Generation 
        for (int i = 0; i < y_size; i++)
        {
            // Makes y_size rows of x_size + 1 unrotated walls, which become the first children.
            // For 5x5 that is children 0 to 29, and CreateCells relies on this order.
            for (int j = 0; j <= x_size; j++)
            {
                myPos = new Vector3(initialPos.x + (j * wallLength) - wallLength / 2, 0.0f, initialPos.z + (i * wallLength) - wallLength / 2);
                tempWall = Instantiate(Wall, myPos, Quaternion.identity) as GameObject;//instatiate
                tempWall.transform.parent = ClonedWalls.transform; 

            }
        }
        //Up down wall generation
        for (int i = 0; i <= y_size; i++)
        {
            // Then y_size + 1 rows of x_size walls, turned 90° about y and appended after the
            // first block (children 30 to 59 for 5x5).
            for (int j = 0; j < x_size; j++)
            {
                myPos = new Vector3(initialPos.x + (j * wallLength), 0.0f, initialPos.z + (i * wallLength) - wallLength);
                tempWall = Instantiate(Wall, myPos, Quaternion.Euler(0.0f, 90.0f, 0.0f)) as GameObject;
                tempWall.transform.parent = ClonedWalls.transform;
            }
        }

        CreateCells();
    }

    /// <summary>
    /// Tiles sit at the same x and z as the unrotated walls, 2 units below them; a 5x5 grid gives
    /// 30 tiles.
    /// </summary>
    void CreateGroundTiles()
    {
        ClonedGroundTile = new GameObject();
        ClonedGroundTile.name = "Boden";

        for (int i = 0; i < y_size; i++)
        {
            for (int j = 0; j <= x_size; j++)
            {
                Vector3 myPos = new Vector3(initialPos.x + (j * wallLength) - wallLength / 2, -2f, initialPos.z + (i * wallLength) - wallLength / 2);
                GameObject tempGroundTile = Instantiate(GroundTile, myPos, Quaternion.identity) as GameObject;//instatiate
                AmountGroundTiles++;
                tempGroundTile.transform.parent = ClonedGroundTile.transform;
            }
        }
    }

    void CreateCells()
    {
        lastCells = new List<int>();
        lastCells.Clear();

        totalCells = x_size * y_size;
        GameObject[] allWalls;
        int children = ClonedWalls.transform.childCount;
        allWalls = new GameObject[children];
        cells = new Cell[x_size * y_size];
        int eastWestProcess = 0;
        int childProcess = 0;
        int termCount = 0;

        //gets all the walls from the combined walls object
        for (int i = 0; i < children; i++)
        {
            allWalls[i] = ClonedWalls.transform.GetChild(i).gameObject;
        }

        //assigns walls to their respective cells
        for (int cellProcess = 0; cellProcess < cells.Length; cellProcess++)
        {
            cells[cellProcess] = new Cell();
            cells[cellProcess].East = allWalls[eastWestProcess];
            cells[cellProcess].South = allWalls[childProcess + (x_size + 1) * y_size];

            // The last cell of the first row loses its South wall, and the Exit prefab is placed
            // at the same spot, turned 90°.
            if (cellProcess == x_size - 1)
            {
                ExitPos = cells[cellProcess].South.transform.position;
                Destroy(cells[cellProcess].South);
                rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);

                Instantiate(Exit, ExitPos, rotation);
            }

            // termCount counts cells since the last jump. When it equals x_size, the index
            // advances by two instead of one, skipping one vertical wall. For x_size 5, the first
            // jump happens while processing cell 5 and moves the index from 5 to 7.
            if (termCount == x_size)
            {
                eastWestProcess += 2;
                termCount = 0;
            }
            else
            {
                eastWestProcess++;
            }
            termCount += 1;
            childProcess += 1;
            cells[cellProcess].West = allWalls[eastWestProcess];
            cells[cellProcess].North = allWalls[childProcess + (x_size + 1) * y_size + x_size - 1];
        }

        // The player always starts at this fixed point, and the scene's main camera is turned off
        // before the player is spawned.
        PlayerPos = new Vector3(-1.5f, 0.01f, 2f);
        Camera = GameObject.FindGameObjectWithTag("MainCamera");
        Camera.SetActive(false);
        Instantiate(Player, PlayerPos, Quaternion.identity);

        CreateMaze();
    }

    void CreateMaze()
    {
        // The first pass picks a random start cell. Each later pass either carves into an
        // unvisited neighbour or, when getNeighbour finds none, lets it move CurrentCell back
        // along lastCells.
        while (visitedCells < totalCells)
        {
            if (generated)
            {

                getNeighbour();
                // After a backtrack, currentNeighbour still holds an already visited cell, so this
                // test fails and nothing is carved on that pass.
                if (cells[currentNeighbour].visited == false && cells[CurrentCell].visited == true)
                {
                    // Runs before CurrentCell moves, because it hides a wall of the cell being
                    // left.
                    DestroyExtraWalls();
                    cells[currentNeighbour].visited = true;
                    visitedCells++;
                    lastCells.Add(CurrentCell);
                    CurrentCell = currentNeighbour;
                    if (lastCells.Count > 0)
                    {
                        // Resets the backtrack index to the newest entry, so the next dead end
                        // returns first to the cell just left.
                        bakingUp = lastCells.Count - 1;
                    }
                }

            }
            else
            {
                CurrentCell = Random.Range(0, totalCells);
                cells[CurrentCell].visited = true;
                visitedCells++;
                generated = true;
            }
        }
    }

    /// <summary>
    /// Deactivates rather than destroys the wall picked by WallDestroyStatus; any value other than
    /// 1 to 4 hides nothing.
    /// </summary>
    void DestroyExtraWalls()
    {
        switch (WallDestroyStatus)
        {
            case 1:
                cells[CurrentCell].North.SetActive(false);
                break;
            case 2:
                cells[CurrentCell].East.SetActive(false);
                break;
            case 3:
                cells[CurrentCell].West.SetActive(false);
                break;
            case 4:
                cells[CurrentCell].South.SetActive(false);
                break;
        }
    }

    void getNeighbour()
    {
        int length = 0;
        int[] neighbour = new int[4];
        int[] link = new int[4];
        int check = 0;

        // Rounds CurrentCell + 1 down to a multiple of x_size. With x_size 5: cell 4 gives 5,
        // which blocks the east step; cell 5 gives 5, which blocks the west step; cell 7 gives 5,
        // which blocks neither.
        check = ((CurrentCell + 1) / x_size);
        check -= 1;
        check *= x_size;
        check += x_size;

        if ((CurrentCell + 1) < totalCells && (CurrentCell + 1) != check && cells[CurrentCell + 1].visited == false)//East Cell
        {
            neighbour[length] = CurrentCell + 1;
            // link holds the wall code on CurrentCell's side: a step of +1 hides West (3), -1
            // hides East (2), +x_size hides North (1), and -x_size hides South (4).
            link[length] = 3;
            length++;
        }

        if ((CurrentCell - 1) >= 0 && (CurrentCell) != check && cells[CurrentCell - 1].visited == false)// West Cell
        {
            neighbour[length] = CurrentCell - 1;
            link[length] = 2;
            length++;
        }

        // Vertical steps need no row-edge test, because the index bounds keep them inside the
        // grid.
        if ((CurrentCell + x_size) < totalCells && cells[CurrentCell + x_size].visited == false)// North Cell
        {
            neighbour[length] = CurrentCell + x_size;
            link[length] = 1;
            length++;
        }

        if ((CurrentCell - x_size) >= 0 && cells[CurrentCell - x_size].visited == false)// South Cell
        {
            neighbour[length] = CurrentCell - x_size;
            link[length] = 4;
            length++;
        }

        if (length != 0)
        {
            // The integer overload excludes the upper bound, so any of the found neighbours can be
            // chosen.
            int theChosenNeighbour = Random.Range(0, length);
            currentNeighbour = neighbour[theChosenNeighbour];
            WallDestroyStatus = link[theChosenNeighbour];
        }
        else
        {
            // This backtracks through lastCells, down to the start cell at index 0.
            if (bakingUp >= 0)
            {
                CurrentCell = lastCells[bakingUp];
                bakingUp--;
            }
        }
    }

    public void setSwitchPos(Vector3 pos)
    {
        SwitchPos = pos;
    }

    public Vector3 getSwitchPos()
    {
        return SwitchPos;
    }
}
