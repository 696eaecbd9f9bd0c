/*
 * Drives the networked game through UnityEngine.Networking. Multiplayer builds a networked player
 * prefab, a discovery lobby and a full multiplayer level from plain game objects, and the tests
 * aim the gaze or invoke clicks to host, join and start games. Hosting is checked through
 * NetworkServer, the spawned local player and its enabled controls, and discovery through a second
 * Listener peer. The level is checked through timed steps covering movement, opponent navigation,
 * damage, a wall lever, the pickup and the exit. Scenes are registered with Engine.AddScene before
 * loading, and Menus.InterLevel supplies the menu that a finished level leads to.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>A second peer listening for discovery broadcasts.</summary>
public class Listener : NetworkDiscovery
{
    /// <summary>
    /// Keeps the payload of the latest broadcast, which the discovery test expects to be "HELLO".
    /// </summary>
    public string heard;
    public override void OnReceivedBroadcast(string fromAddress, string data) => heard = data;
}

static class Multiplayer
{
    static GameObject Box(string name, string tag, Vector3 size, bool trigger = false) => LevelScene.Prefab(name, tag, size, trigger);

    /// <summary>The networked player: its controller and cameras wait for OnStartLocalPlayer.</summary>
    public static GameObject Player(bool inLevel)
    {
        // The character controller, both cameras and the single-player controller start disabled.
        // The host test expects all of them enabled once the player is the local one.
        var player = Engine.Prefab("NetPlayer");
        player.tag = "Player";
        var cc = player.AddComponent<CharacterController>();
        cc.enabled = false;
        var setup = player.AddComponent<Player_NetworkSetup>();
        setup.cc = cc;
        foreach (var side in new[] { "Left", "Right" })
        {
            var eye = Engine.Child(player, "Camera" + side).AddComponent<Camera>();
            eye.enabled = false;
            // myCameraLeft and myCameraRight are non-public instance fields of
            // Player_NetworkSetup, so they are set by reflection.
            typeof(Player_NetworkSetup).GetField("myCamera" + side, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setup, eye);
        }
        var single = player.AddComponent<PlayerControllerScript>();
        single.enabled = false;
        // Menus need only the spawnable player. Levels add the movement, health and gaze
        // components and the Head and PlayerAnchor children.
        if (!inLevel) return player;
        player.AddComponent<RaycastingForMovementPauseTrigger>();
        // A walk speed of 2 is why the level test expects 2 units of travel along z in one second.
        player.AddComponent<PlayerControllerScriptNetwork>().walkSpeed = 2;
        player.AddComponent<healthNetwork>();
        Engine.Child(player, "Head").AddComponent<RaycastingForMovementPauseTriggerNetwork>();
        Engine.Child(player, "PlayerAnchor");
        return player;
    }

    /// <summary>The discovery lobby; with the game list, that list and its gaze sit on the game panel.</summary>
    public static RaycastingForMultiPlayerMenueNetwork Lobby(bool gameList)
    {
        // Set by the scene builder when Engine.Load runs it, and returned after one step.
        RaycastingForMultiPlayerMenueNetwork menu = null;
        Engine.AddScene("Lobby", () =>
        {
            var discovery = new GameObject("Discovery").AddComponent<NetDiscovery>();
            var label = new GameObject("StartGameLabel");
            // The start-game label starts hidden; the discovery test expects hosting to show it
            // through NewScript.me.
            label.SetActive(false);
            new GameObject("GameManager").AddComponent<NewScript>().showButtonStartGame = label;
            var main = new GameObject("MainPanel").AddComponent<RectTransform>();
            var games = new GameObject("GamePanel").AddComponent<RectTransform>();
            var players = new GameObject("PlayerPanel").AddComponent<RectTransform>();
            // Only the main panel starts visible. The tests check how host, join and connect swap
            // the panels.
            games.gameObject.SetActive(false);
            players.gameObject.SetActive(false);
            new GameObject("Name") { tag = "NameInputField" }.AddComponent<InputField>();
            new GameObject("GameName") { tag = "InputField" }.AddComponent<InputField>().gameObject.AddComponent<GenerateGameName>();
            float x = -4;
            // The keys sit at x = -4 to 0 in this order: HostButton, JoinButton, ConnectButton,
            // StartGameButton and EndButton, each tagged with its own name.
            foreach (var tag in new[] { "HostButton", "JoinButton", "ConnectButton", "StartGameButton", "EndButton" }) Menus.Key(tag, tag, x++);
            menu = new GameObject("Head").AddComponent<RaycastingForMultiPlayerMenueNetwork>();
            menu.netDiscovery = discovery;
            menu.mainMenuPanel = main;
            menu.gameMenuPanel = games;
            menu.playerMenuPanel = players;
            if (!gameList) return;
            new GameObject("NetworkManager").AddComponent<NetManager>();
            // The list and its gaze are children of the game panel, which starts inactive, so
            // Unity runs them only once Join shows it.
            var list = Engine.Child(games.gameObject, "List").AddComponent<GenerateGameNameNetwork>();
            list.myPanel = list.gameObject;
            // The game-button template sits at x = 2 with a collider, so a gaze from the origin
            // can hit buttons made from it.
            list.myButton = Engine.Prefab("GameButton");
            list.myButton.transform.position = new Vector3(2, 0, 5);
            list.myButton.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
            list.myButton.AddComponent<Button>();
            var gaze = Engine.Child(games.gameObject, "GameListHead").AddComponent<RaycastingForNetworkGameButton>();
            gaze.gameMenuPanel = games;
            gaze.playerMenuPanel = players;
            // The list gaze starts turned away, so it clicks nothing until aimed.
            gaze.transform.rotation = Quaternion.Euler(-90, 0, 0);
        });
        Engine.Load("Lobby");
        Engine.Step();
        return menu;
    }

    public static void Level()
    {
        // The pickup carries both the single-player and the network scripts, and the player's
        // health component is handed the same object.
        var pickup = Box("Pickup", "Pickup", Vector3.one, true);
        pickup.AddComponent<Pickupable>();
        pickup.AddComponent<Spinning>();
        pickup.AddComponent<PickupableNetwork>();
        pickup.AddComponent<SpinningNetwork>().yawDegree = 90;
        var player = Player(true);
        player.GetComponent<healthNetwork>().pickup = pickup;
        // The network manager is given this player as the prefab it spawns.
        new GameObject("NetworkManager").AddComponent<NetManager>().playerPrefab = player;

        var maze = new GameObject("MazeGenerator") { tag = "MazeGenerator" }.AddComponent<MazeNetwork>();
        // The wall and floor boxes and the maze's wandLaenge all use LevelScene.WallLength.
        maze.Wand = Box("Wall", "Wall", new Vector3(0.2f, 4, LevelScene.WallLength));
        maze.Boden = Box("Boden", "Boden", new Vector3(LevelScene.WallLength, 0.2f, LevelScene.WallLength));
        maze.Exit = LevelScene.ExitPrefab();
        maze.Exit.transform.GetChild(0).gameObject.AddComponent<LevelCompleteTriggerNetwork>();
        maze.Player = player;
        maze.Opponent = Box("Opponent", "opponent", new Vector3(1, 2, 1));
        maze.Opponent.AddComponent<NavMeshAgent>();
        maze.Schalter = Box("Switch", "Switch", new Vector3(1, 4, 1), true);
        maze.Schalter.AddComponent<WandAnimationNetwork>();
        maze.pickup = pickup;
        maze.wandLaenge = LevelScene.WallLength;
        // Ten columns by four rows; the one-row maze test keeps the 10 columns and sets y_size to
        // 1.
        maze.x_size = 10;
        maze.y_size = 4;
        var ai = new GameObject("Opponents").AddComponent<AImoveNetwork>();
        ai.Node = Engine.Prefab("Node");
        ai.Node.tag = "node";
        ai.Player = player;

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var panel = new GameObject("InfoPanel") { tag = "InfoPanel" };
        var info = panel.AddComponent<InfoPanel>();
        info.startLevelMessage = "Find the pickup!";
        info.nextLevelMessage = "Next level!";
        var infoNetwork = panel.AddComponent<InfoPanelNetwork>();
        infoNetwork.startLevelMessage = info.startLevelMessage;
        infoNetwork.nextLevelMessage = info.nextLevelMessage;
        var message = Engine.Child(panel, "Message");
        message.AddComponent<Text>();
        message.AddComponent<MessageNetwork>();
        var countdown = LevelScene.Text<Countdown>("Countdown", "Countdown");
        // Both countdowns run 3 seconds at level start and level end, which the level test's 3.1 s
        // waits depend on.
        countdown.countdownTimeLevelStart = countdown.countdownTimeLevelEnd = 3;
        var countdownNetwork = countdown.gameObject.AddComponent<CountdownNetwork>();
        countdownNetwork.countdownTimeLevelStart = countdownNetwork.countdownTimeLevelEnd = 3;
        LevelScene.Text<TimerNetwork>("Timer");
        // One text carries both pickup counters; the tests read the network one.
        LevelScene.Text<CountPickupsNetwork>("PickupCounter", "PickupContent").gameObject.AddComponent<CountPickups>();
        new GameObject("Lives") { tag = "HealthContent" }.AddComponent<Text>();
        new GameObject("PickupCount").AddComponent<PickupCountNetwork>();
        for (int i = 0; i < 2; i++)
            new GameObject("MinimapCamera") { tag = "MinimapCamera" }.AddComponent<Camera>().enabled = false;
        new GameObject("LastLevel").AddComponent<LastLevelNetwork>();
        var body = new GameObject("Body").AddComponent<StickOnObjectNetwork>();
        body.objectToStickOnLeft = new GameObject("LeftEye").transform;
        body.objectToStickOnRight = new GameObject("RightEye").transform;
    }
}

public class MultiplayerTests
{
    /// <summary>
    /// Reads every object tagged Player at that moment, so the counts follow spawns and removals.
    /// </summary>
    static GameObject[] Players => GameObject.FindGameObjectsWithTag("Player");

    [Fact]
    public void HostAndJoinSpawnTheLocalPlayerAndTheMenuIsWiredAgain()
    {
        Play.Fresh();
        Transform head = null;
        Engine.AddScene("Splash", () => { });
        Engine.AddScene("MainMenu", () => { });
        Engine.AddScene("NetworkMenu", () =>
        {
            Menus.Key("Host", "HostButton", 0);
            Menus.Key("Join", "ClientButton", 3);
            var menu = new GameObject("Head").AddComponent<RaycastingForMultiPlayerMenue>();
            menu.playerPrefab = Multiplayer.Player(false);
            head = menu.transform;
        });
        Engine.Load("NetworkMenu");
        Engine.Run(0.4f);
        // Before hosting, Client fails to reach localhost:7777, logs an error naming it, and no
        // player exists.
        Play.Button("ClientButton").onClick.Invoke();
        Assert.Contains(Engine.Errors, e => e.Contains("localhost:7777"));
        Assert.Empty(Players);

        int hosts = 0;
        Play.Button("HostButton").onClick.AddListener(() => hosts++);
        // 3.5 s of gaze on Host gives one click. That starts a server on port 7777 and spawns a
        // local player with its controller, script and both cameras enabled.
        Menus.Look(head, Play.Button("HostButton"));
        Engine.Run(3.5f);
        Menus.Look(head, null);
        Assert.Equal(1, hosts);
        Assert.True(NetworkServer.active);
        Assert.Equal(7777, NetworkManager.singleton.networkPort);
        var player = Players[0];
        Assert.True(player.GetComponent<Player_NetworkSetup>().isLocalPlayer);
        Assert.True(player.GetComponent<CharacterController>().enabled);
        Assert.True(player.GetComponent<PlayerControllerScript>().enabled);
        Assert.All(player.transform.Cast<Transform>().Select(t => t.GetComponent<Camera>()), c => Assert.True(c.enabled));

        // Client then targets localhost, and a step later a second player exists.
        Play.Button("ClientButton").onClick.Invoke();
        Assert.Equal("localhost", NetworkManager.singleton.networkAddress);
        Engine.Step();
        Assert.Equal(2, Players.Length);

        // Leaving for MainMenu and coming back rebuilds the menu. Hosting again after 0.4 s yields
        // a single player, so no player from the earlier session remains.
        Engine.Load("MainMenu");
        Engine.Load("NetworkMenu");
        Engine.Run(0.4f);
        Play.Button("HostButton").onClick.Invoke();
        Engine.Step();
        Assert.Single(Players);
    }

    [Fact]
    public void NetManagerLoadsTheLevelOnConnectAndDropsALeavingClientsPlayers()
    {
        Play.Fresh();
        NetManager manager = null;
        Engine.AddScene("Lobby", () => (manager = new GameObject("NetworkManager").AddComponent<NetManager>()).playerPrefab = Multiplayer.Player(false));
        Engine.AddScene("multiplayer_1", () => { });
        Engine.Load("Lobby");
        // StartHost returns the host's local client; its connection is used to simulate that
        // client leaving, and its player goes with it.
        var client = manager.StartHost();
        Engine.Step();
        Assert.Single(Players);
        manager.OnServerDisconnect(client.connection);
        Engine.Step();
        Assert.Empty(Players);

        // A Network.Connect with an empty HostData loads multiplayer_1 a step later.
        Network.Connect(new HostData());
        Engine.Step();
        Assert.Equal("multiplayer_1", Application.loadedLevelName);
    }

    [Fact]
    public void DiscoveryMenuHostsJoinsConnectsStartsAndEnds()
    {
        Play.Fresh();
        var menu = Multiplayer.Lobby(false);
        Engine.AddScene("multiplayer_1", () => { });
        // Player names are "Player " plus one or two digits. Game names are "Game", a capital
        // letter and one or two digits.
        Assert.Matches(new Regex("^Player [0-9]{1,2}$"), Play.Tagged("NameInputField").GetComponent<InputField>().text);
        Assert.Matches(new Regex("^Game[A-Z][0-9]{1,2}$"), Play.Tagged("InputField").GetComponent<InputField>().text);

        // 1.5 s on Connect, then a switch to Host: the dwell restarts, so at 1.9 s on Host nothing
        // has fired and Connect got its exit. 1.6 s later the click lands.
        Menus.Look(menu.transform, Play.Button("ConnectButton"));
        Engine.Run(1.5f);
        int hosts = 0;
        Play.Button("HostButton").onClick.AddListener(() => hosts++);
        Menus.Look(menu.transform, Play.Button("HostButton"));
        Engine.Run(1.9f);
        Assert.Equal(0, hosts);
        Assert.Equal(1, Play.Tagged("ConnectButton").GetComponent<Seen>().exited);
        Engine.Run(1.6f);
        Menus.Look(menu.transform, null);
        Assert.Equal(1, hosts);
        // Hosting shows the player panel, hides the main one, reveals the start-game label, makes
        // this peer a server and logs "Server Initializied".
        Assert.True(menu.playerMenuPanel.gameObject.activeSelf);
        Assert.False(menu.mainMenuPanel.gameObject.activeSelf);
        Assert.True(NewScript.me.showButtonStartGame.activeSelf);
        Assert.True(Network.isServer);
        Assert.Contains("Server Initializied", Engine.Log);
        // A second discovery peer started as a client hears the host's broadcast within 0.1 s.
        var peer = new GameObject("Peer").AddComponent<Listener>();
        peer.Initialize();
        peer.StartAsClient();
        Engine.Run(0.1f);
        Assert.Equal("HELLO", peer.heard);

        // Join and Connect swap between the game panel and the player panel.
        Play.Button("JoinButton").onClick.Invoke();
        Assert.True(menu.gameMenuPanel.gameObject.activeSelf);
        Assert.False(menu.playerMenuPanel.gameObject.activeSelf);
        Play.Button("ConnectButton").onClick.Invoke();
        Assert.True(menu.playerMenuPanel.gameObject.activeSelf);
        Assert.False(menu.gameMenuPanel.gameObject.activeSelf);
        Play.NoErrors();

        // End quits the application, and Start Game still loads the level afterwards.
        Play.Button("EndButton").onClick.Invoke();
        Assert.True(Engine.HasQuit);
        Play.Button("StartGameButton").onClick.Invoke();
        Engine.Step();
        Assert.Equal("multiplayer_1", Application.loadedLevelName);
    }

    [Fact]
    public void GameListShowsOneButtonPerListedHostAndConnectsToIt()
    {
        Play.Fresh();
        var menu = Multiplayer.Lobby(true);
        Engine.AddScene("multiplayer_1", () => { });
        // After hosting by gaze, Join shows the game panel, and 0.4 s later the list holds one
        // button for the one game being broadcast.
        Menus.Gaze(menu.transform, Play.Button("HostButton"));
        Menus.Look(menu.transform, null);
        Play.Button("JoinButton").onClick.Invoke();
        Engine.Run(0.4f);
        Assert.Equal(1, GameObject.Find("List").transform.childCount);
        var game = GameObject.Find("List").transform.GetChild(0).GetComponent<Button>();
        int clicks = 0;
        game.onClick.AddListener(() => clicks++);
        var gaze = Play.Find<RaycastingForNetworkGameButton>().transform;
        // The list gaze follows the same dwell rules as the menu: after 1.5 s on Join, the game
        // button clicks only after its own full two seconds.
        Menus.Look(gaze, Play.Button("JoinButton"));
        Engine.Run(1.5f);
        Menus.Look(gaze, game);
        Engine.Run(1.9f);
        Assert.Equal(0, clicks);
        Engine.Run(1.6f);
        Menus.Look(gaze, null);
        Assert.Equal(1, clicks);

        // StartGameButton shows the player panel; ConnectButton then makes this peer a client and
        // loads multiplayer_1.
        Play.Button("StartGameButton").onClick.Invoke();
        Assert.True(menu.playerMenuPanel.gameObject.activeSelf);
        Assert.False(menu.gameMenuPanel.gameObject.activeSelf);

        Play.Button("ConnectButton").onClick.Invoke();
        Assert.True(Network.isClient);
        Engine.Step();
        Assert.Equal("multiplayer_1", Application.loadedLevelName);
        Play.NoErrors();
    }

    [Fact]
    public void MultiplayerLevelPlaysThroughAsTheSinglePlayerOneDoes()
    {
        Play.Fresh();
        Engine.AddScene("multiplayer_1", Multiplayer.Level);
        Engine.AddScene("InterLevelMenu", () => Menus.InterLevel(false));
        var menu = Multiplayer.Lobby(false);
        Menus.Gaze(menu.transform, Play.Button("HostButton"));
        // Gazing at Start Game must load multiplayer_1 within 2.1 s.
        Menus.Look(menu.transform, Play.Button("StartGameButton"));
        Play.Until(() => Application.loadedLevelName == "multiplayer_1", 2.1f);
        Engine.Step();

        Assert.Equal(2, Players.Length);
        // Exactly one player reports isLocalPlayer on its network controller.
        var local = Players.Single(p => p.GetComponent<PlayerControllerScriptNetwork>().isLocalPlayer);
        var other = Players.Single(p => p != local);
        var start = local.transform.position;
        var pickup = Play.Tagged("Pickup");
        Assert.Single(GameObject.FindGameObjectsWithTag("Pickup"));
        Assert.Equal("0 / 1", Play.Shown<CountPickupsNetwork>());
        Assert.Equal("3 / 3", Play.Tagged("HealthContent").GetComponent<Text>().text);
        var opponents = GameObject.FindGameObjectsWithTag("opponent");
        Assert.Equal(2, opponents.Length);

        // The start position is kept to check the respawn after damage further down.
        local.transform.position = start + new Vector3(0, 100, 0);
        // After the 3 s start countdown the timer reads zero. One more second moves the local
        // player 2 units along z at walkSpeed 2, leaves the other player where it was, and
        // advances the timer to one second.
        Engine.Run(3.1f);
        Assert.Equal("00:00:00", Play.Shown<TimerNetwork>());
        Vector3 here = local.transform.position, there = other.transform.position;
        Engine.Run(1);
        Assert.Equal(here.z + 2, local.transform.position.z, 3);
        Assert.Equal(there, other.transform.position);
        Assert.Equal("00:00:01", Play.Shown<TimerNetwork>());
        // With keepOwnPositionX set, the body keeps the x of 5 it took in the previous step and
        // follows the right eye only in y and z, giving (5, 1, 9).
        var body = Play.Find<StickOnObjectNetwork>();
        body.objectToStickOnRight.position = new Vector3(5, 1, 7);
        Engine.Step();
        body.keepOwnPositionX = true;
        body.objectToStickOnRight.position = new Vector3(8, 1, 9);
        Engine.Step();
        Assert.Equal(new Vector3(5, 1, 9), body.transform.position);

        // Opponent k first heads for nodeDestination(2k + 1), that is 1 and 3. Once opponent 1
        // reaches its destination it turns toward nodeStart2, while opponent 0 keeps its target.
        Engine.Run(1.5f);
        for (int k = 0; k < 2; k++)
            Assert.Equal(GameObject.Find("nodeDestination" + (2 * k + 1)).transform.position, opponents[k].GetComponent<NavMeshAgent>().destination);
        opponents[1].transform.position = GameObject.Find("nodeDestination3").transform.position;
        Engine.Step();
        Assert.Equal(GameObject.Find("nodeStart2").transform.position, opponents[1].GetComponent<NavMeshAgent>().destination);
        Assert.Equal(GameObject.Find("nodeDestination1").transform.position, opponents[0].GetComponent<NavMeshAgent>().destination);
        // Opponent 1 faces +z with the player 3 units ahead, and takes the player's position as
        // its destination, z about 103.
        opponents[1].transform.position = new Vector3(100, 0, 100);
        opponents[1].transform.rotation = Quaternion.identity;
        local.transform.position = new Vector3(100, 0, 103);
        Engine.Step();
        Assert.Equal(103, opponents[1].GetComponent<NavMeshAgent>().destination.z, 1);

        // Touching opponent 0 costs one of the three lives and puts the player back at its start
        // position.
        local.transform.position = opponents[0].transform.position;
        Engine.Step();
        Assert.Equal("2 / 3", Play.Tagged("HealthContent").GetComponent<Text>().text);
        Assert.Equal(start, local.transform.position);

        // Picks a wall with yaw 0 on the positive x side, places a lever 0.6 beside it and 1.9
        // lower through setSchalterPos, then spawns the lever at getSchalterPos.
        var wall = GameObject.FindGameObjectsWithTag("Wall").First(w => w.transform.rotation.eulerAngles.y == 0 && w.transform.position.x > 0);
        MazeNetwork.setSchalterPos(wall.transform.position + new Vector3(0.6f, -1.9f, 0));
        var lever = (GameObject)Object.Instantiate(Play.Find<MazeNetwork>().Schalter, MazeNetwork.getSchalterPos(), Quaternion.identity);
        Engine.Step();
        // Standing on the lever drops the wall below -4.98 within 20 s. Two seconds later the wall
        // is between -4.5 and -3, having started to rise again.
        local.transform.position = lever.transform.position;
        Play.Until(() => wall.transform.position.y < -4.98f, 20);
        Engine.Run(2);
        Assert.InRange(wall.transform.position.y, -4.5f, -3f);

        // Two steps after the player touches the pickup, it is destroyed, the counter reads 1 / 1
        // and the exit collider has become a trigger.
        local.transform.position = pickup.transform.position;
        Engine.Step();
        Engine.Step();
        Assert.True(pickup == null);
        Assert.Equal("1 / 1", Play.Shown<CountPickupsNetwork>());
        Assert.True(Play.Tagged("Exit").GetComponent<BoxCollider>().isTrigger);

        // Reaching the level-complete trigger shows the next-level message and holds the player
        // still. After the 3 s end countdown the inter-level menu loads, with multiplayer_1
        // recorded as the last level.
        local.transform.position = GameObject.Find("LevelCompleteTrigger").transform.position;
        Engine.Step();
        Assert.Equal("Next level!", Play.Shown<MessageNetwork>());
        here = local.transform.position;
        Engine.Run(1);
        Assert.Equal(here, local.transform.position);
        Engine.Run(2.1f);
        Assert.Equal("InterLevelMenu", Application.loadedLevelName);
        Assert.Equal("multiplayer_1", LastLevel.getLastLevel());
        Play.NoErrors();
    }
}
