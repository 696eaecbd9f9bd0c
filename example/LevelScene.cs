/*
 * Builds in code the prefabs and scene objects a level needs and registers its scenes with the
 * engine host. Register adds the scenes in a fixed order, and each level's builder calls Build
 * with a maze size that grows with the level. Build makes the prefabs through the helper methods
 * and hands them to a new Maze component. It then creates the camera, info panel, text UI and
 * trigger objects, with the tags and names set here. Prefabs stay outside the scene until copied,
 * and Child puts a child on its parent's side.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part for a single-player level: the prefabs (blank placeholders for art) and the scene
/// "level_N" with the objects the level scripts look up. The tests build on it.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// Shared by the wall, ground tile and exit colliders and by maze.wallLength, so the maze's
    /// spacing and its collider sizes agree; a ground tile comes out 4 by 0.2 by 4.
    /// </summary>
    public const float WallLength = 4f;

    /// <summary>Registers level_1 to level_10 and the scenes a level loads next.</summary>
    public static void Register()
    {
        // Scenes are indexed by the order they are added, so MainMenu is 0, level_1 to level_10
        // are 1 to 10 and InterLevelMenu is 11; an empty builder loads a scene with nothing new in
        // it.
        Engine.AddScene("MainMenu", () => { });
        for (int level = 1; level <= 10; level++)
        {
            // A fresh copy on each pass: the lambdas run only at load time, when level would
            // already be 11 for every one of them.
            int n = level;
            // level_1 builds 5 by 4 cells and level_10 builds 14 by 13; the Maze that Build
            // returns is dropped here.
            Engine.AddScene("level_" + n, () => Build(n + 4, n + 3));
        }
        Engine.AddScene("InterLevelMenu", () => { });
    }

    /// <summary>
    /// A prefab with one box collider; with trigger set, contacts with it send OnTriggerEnter
    /// rather than OnCollisionEnter.
    /// </summary>
    public static GameObject Prefab(string name, string tag, Vector3 size, bool trigger = false)
    {
        var go = Engine.Prefab(name);
        go.tag = tag;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    public static GameObject Child(GameObject parent, string name, string tag = "Untagged")
    {
        var go = Engine.Child(parent, name);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// Adds a Text before the script, so T shares its object with a Text, and returns T for the
    /// caller to set.
    /// </summary>
    public static T Text<T>(string name, string tag = "Untagged") where T : Component
    {
        var go = new GameObject(name) { tag = tag };
        go.AddComponent<Text>();
        return go.AddComponent<T>();
    }

    public static GameObject PickupPrefab()
    {
        var pickup = Prefab("Pickup", "Pickup", Vector3.one, true);
        pickup.AddComponent<Pickupable>();
        var spin = pickup.AddComponent<Spinning>();
        spin.spinningSpeed = 1;
        spin.yawDegree = 90;
        return pickup;
    }

    public static GameObject PlayerPrefab(GameObject pickup)
    {
        var player = Engine.Prefab("Player");
        player.tag = "Player";
        player.AddComponent<CharacterController>();
        player.AddComponent<PlayerControllerScript>().walkSpeed = 2;
        player.AddComponent<RaycastingForMovementPauseTrigger>();
        var lives = player.AddComponent<health>();
        // Build hands this same pickup prefab to the maze as well.
        lives.pickup = pickup;
        lives.live1 = Child(player, "Life1").AddComponent<RawImage>();
        lives.live2 = Child(player, "Life2").AddComponent<RawImage>();
        lives.live3 = Child(player, "Life3").AddComponent<RawImage>();
        Child(player, "PlayerAnchor");
        return player;
    }

    public static GameObject OpponentPrefab(GameObject player)
    {
        var opponent = Prefab("Opponent", "opponent", new Vector3(1, 2, 1));
        opponent.AddComponent<NavMeshAgent>();
        var ai = opponent.AddComponent<AImove>();
        // Start and destination are one blank Node prefab.
        ai.NodeStart = Engine.Prefab("Node");
        ai.NodeDestination = ai.NodeStart;
        ai.Player = player;
        Child(opponent, "Marker", "alien").layer = 9;
        return opponent;
    }

    public static GameObject ExitPrefab()
    {
        var exit = Prefab("Exit", "Exit", new Vector3(0.2f, 4, WallLength));
        var trigger = Child(exit, "LevelCompleteTrigger", "LevelCompleteTrigger");
        // The trigger is 1 thick against the exit box's 0.2 and spans the same wall length.
        trigger.AddComponent<BoxCollider>().size = new Vector3(1, 4, WallLength);
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        trigger.AddComponent<LevelCompleteTrigger>();
        return exit;
    }

    /// <summary>The level scene: a maze of xSize by ySize cells and the level's UI.</summary>
    public static Maze Build(int xSize, int ySize)
    {
        var pickup = PickupPrefab();
        var player = PlayerPrefab(pickup);
        var switchPrefab = Prefab("Switch", "Switch", new Vector3(1, 4, 1), true);
        switchPrefab.AddComponent<WandAnimation>();

        var generator = new GameObject("MazeGenerator") { tag = "MazeGenerator" };
        var maze = generator.AddComponent<Maze>();
        maze.Wall = Prefab("Wall", "Wall", new Vector3(0.2f, 4, WallLength));
        maze.GroundTile = Prefab("Boden", "Boden", new Vector3(WallLength, 0.2f, WallLength));
        maze.Exit = ExitPrefab();
        maze.Player = player;
        maze.Opponent = OpponentPrefab(player);
        maze.Switch = switchPrefab;
        maze.DarkWay = Engine.Prefab("DarkWay");
        maze.pickup = pickup;
        maze.wallLength = WallLength;
        maze.x_size = xSize;
        maze.y_size = ySize;

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var info = new GameObject("InfoPanel") { tag = "InfoPanel" }.AddComponent<InfoPanel>();
        info.timeToShowMessages = 2;
        info.startLevelMessage = "Find all pickups!";
        info.pickupsLeftMessage = "Pickups left!";
        info.nextLevelMessage = "Next level!";
        var message = Child(info.gameObject, "Message");
        message.AddComponent<Text>();
        message.AddComponent<Message>();
        var countdown = Text<Countdown>("Countdown", "Countdown");
        countdown.countdownTimeLevelStart = 3;
        countdown.countdownTimeLevelEnd = 3;
        Text<Timer>("Timer");
        Text<CountPickups>("PickupCounter", "PickupContent");
        new GameObject("RedScreen") { tag = "RedScreen" };
        for (int i = 0; i < 2; i++)
            new GameObject("MinimapCamera") { tag = "MinimapCamera" }.AddComponent<Camera>().enabled = false;
        new GameObject("LastLevel").AddComponent<LastLevel>();
        var pause = new GameObject("MovementPauseTrigger") { tag = "MovementPauseTrigger" }.AddComponent<BoxCollider>();
        pause.isTrigger = true;
        pause.transform.position = new Vector3(-1.5f, -1.5f, 3f);
        // Register's builders discard this, so the return serves only callers that call Build
        // themselves.
        return maze;
    }
}
