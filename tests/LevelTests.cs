/*
 * Plays level 2, and once a built multiplayer scene, through Engine: the player is moved by
 * setting its position and rotation, time is advanced, and the test checks what the level shows
 * and does. Level loads the scene, grabs the red screen, steps once and then fills the static
 * fields, so every test that reads those fields calls it first. Touch is the common way to make
 * contact: the player is parked far off for one step, then set on the target for another, so each
 * touch starts from outside the target.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    static GameObject Player => Play.Tagged("Player");
    static GameObject InfoPanel;
    static Text shownMessage;
    static GameObject red;
    static string Message => shownMessage.text;

    static void Level(int level)
    {
        Play.Level(level);
        // Found before the first step because Find returns only active objects, and the red screen
        // is expected to be inactive once the level runs.
        red = GameObject.Find("RedScreen");
        Engine.Step();
        InfoPanel = Play.Find<InfoPanel>().gameObject;
        shownMessage = Play.Find<Message>().GetComponent<Text>();
    }

    static void Touch(GameObject target)
    {
        Player.transform.position = new Vector3(100, 100, 100);
        Engine.Step();
        Player.transform.position = target.transform.position;
        Engine.Step();
    }

    [Fact]
    public void OpponentPatrolsBetweenItsNodesAndChasesThePlayerItSees()
    {
        Level(2);
        var opponent = GameObject.Find("opponent0");
        var agent = opponent.GetComponent<NavMeshAgent>();
        var start = GameObject.Find("nodeStart_opponent0").transform.position;
        var destination = GameObject.Find("nodeDestination_opponent0").transform.position;
        Assert.Equal(opponent.transform.position, start);
        // Lifted 50 units up, away from the opponent, so that it keeps patrolling during the run
        // below.
        Player.transform.position = new Vector3(0, 50, 0);

        Engine.Run(5.1f);
        Assert.Equal(3f, agent.speed);
        Assert.Equal(destination, agent.destination);
        Play.Until(() => agent.destination == start && opponent.transform.position != destination, 60);

        // With the opponent at (100, 0, 100) facing +z and the player 3 units ahead at (100, 0,
        // 103), one step must switch the opponent to chasing, with speed 3.6 and the player as its
        // destination.
        opponent.transform.position = new Vector3(100, 0, 100);
        opponent.transform.rotation = Quaternion.identity;
        Player.transform.position = new Vector3(100, 0, 103);
        Engine.Step();
        Assert.Equal(3.6f, agent.speed);
        Assert.Equal(Player.transform.position, agent.destination);
        Play.NoErrors();
    }

    [Fact]
    public void CollectingEveryPickupCountsAndOpensTheExit()
    {
        Level(2);
        var exit = Play.Tagged("Exit").GetComponent<BoxCollider>();
        var pickups = GameObject.FindGameObjectsWithTag("Pickup");
        Assert.Equal("0 / 2", Play.Shown<CountPickups>());

        Touch(pickups[0]);
        // A collected pickup is destroyed, and a destroyed object compares equal to null.
        Assert.True(pickups[0] == null);
        Assert.Equal("1 / 2", Play.Shown<CountPickups>());
        Assert.False(exit.isTrigger);

        Touch(pickups[1]);
        // The count and the opened exit are expected only after one more step.
        Engine.Step();
        Assert.Equal("2 / 2", Play.Shown<CountPickups>());
        Assert.True(exit.isTrigger);
        Play.NoErrors();
    }

    [Fact]
    public void InAMultiplayerSceneThePickupIsCarriedOnThePlayerAnchor()
    {
        Play.Fresh();
        Engine.AddScene("multiplayer_2", () => LevelScene.Build(5, 4));
        Engine.Load("multiplayer_2");
        Engine.Step();
        var pickups = GameObject.FindGameObjectsWithTag("Pickup");
        Vector3 other = pickups[0].transform.position;
        // In this scene, touching a pickup parents it to PlayerAnchor, 2 units above the anchor,
        // instead of destroying it, and the other pickup stays where it was.
        Touch(pickups[1]);
        var anchor = GameObject.Find("PlayerAnchor").transform;
        Assert.True(pickups[1] != null);
        Assert.Equal(anchor, pickups[1].transform.parent);
        Assert.Equal(anchor.position + new Vector3(0, 2, 0), pickups[1].transform.position);
        Assert.Equal(other, pickups[0].transform.position);
        Play.NoErrors();
    }

    [Fact]
    public void LevelStartsWithMessageCountdownThenWalksAndTimes()
    {
        Level(2);
        Assert.True(InfoPanel.activeSelf);
        Assert.Equal("Find all pickups!", Message);
        // The countdown shows 3, 2, 1 a second apart and then goes blank, and the timer stays at
        // zero throughout.
        Assert.Equal("3", Play.Shown<Countdown>());
        Assert.Equal("00:00:00", Play.Shown<Timer>());
        Engine.Run(1);
        Assert.Equal("2", Play.Shown<Countdown>());
        Engine.Run(1);
        Assert.Equal("1", Play.Shown<Countdown>());
        Engine.Run(1);
        Assert.False(InfoPanel.activeSelf);
        Assert.Equal("", Play.Shown<Countdown>());
        Assert.Equal("00:00:00", Play.Shown<Timer>());

        Vector3 before = Player.transform.position;
        Engine.Run(2);
        // After 2 s of walking, the player is 2 * walkSpeed further along z (to three decimal
        // places), and the timer reads two seconds.
        Assert.Equal(before.z + 2 * Player.GetComponent<PlayerControllerScript>().walkSpeed, Player.transform.position.z, 3);
        Assert.Equal("00:00:02", Play.Shown<Timer>());
        Play.NoErrors();
    }

    [Fact]
    public void LevelEndsAtTheExitOnlyWhenNoPickupIsLeft()
    {
        Level(2);
        Engine.Run(4);
        var trigger = GameObject.Find("LevelCompleteTrigger");
        Touch(trigger);
        Assert.True(InfoPanel.activeSelf);
        Assert.Equal("Pickups left!", Message);
        Engine.Run(2.1f);
        Assert.False(InfoPanel.activeSelf);

        foreach (var pickup in GameObject.FindGameObjectsWithTag("Pickup")) Touch(pickup);
        // The 65 s wait takes the level time past a minute, so the stored minutes are tested too.
        Engine.Run(65);
        Touch(trigger);
        Assert.True(InfoPanel.activeSelf);
        Assert.Equal("Next level!", Message);
        Vector3 stopped = Player.transform.position;
        Engine.Run(1);
        Assert.Equal(stopped, Player.transform.position);
        Assert.Equal("level_2", LastLevel.getLastLevel());
        // The stored time is the level time less the 3 s countdown, or one second below that. For
        // example, at 74.3 s since load, (int) gives 74 and less 3 gives 71; a stored 1 min 11 s
        // gives 0 and 1 min 10 s gives -1, both in range.
        Assert.InRange(LastLevel.getLastMins() * 60 + LastLevel.getLastSecs() - ((int)Time.timeSinceLevelLoad - 3), -1, 0);
        Assert.Equal("level_2", Application.loadedLevelName);
        Engine.Run(2.1f);
        Assert.Equal("InterLevelMenu", Application.loadedLevelName);
        Play.NoErrors();
    }

    [Fact]
    public void OpponentContactCostsLivesUntilGameOver()
    {
        Level(2);
        var lives = Player.GetComponent<health>();
        var opponent = GameObject.Find("opponent0");
        Assert.False(red.activeSelf);
        // A touch right after the level starts costs no life.
        Touch(opponent);
        Assert.Equal(3, lives.healthPoints);

        Engine.Run(10);
        var pickup = GameObject.FindGameObjectsWithTag("Pickup")[0];
        Vector3 pickupPlace = pickup.transform.position;
        Touch(pickup);
        Assert.NotEqual("0 / 2", Play.Shown<CountPickups>());
        Touch(opponent);
        Assert.Equal(2, lives.healthPoints);
        Assert.False(lives.live1.enabled);
        Assert.True(red.activeSelf);
        Assert.Equal("BUSTED!", Message);
        // A lost life puts the player back at (-1.5, 0.01, 2). After one more step, the collected
        // pickup is back at its old place and the count is zero again.
        Assert.Equal(new Vector3(-1.5f, 0.01f, 2f), Player.transform.position);
        Engine.Step();
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Pickup").Length);
        Assert.Contains(GameObject.FindGameObjectsWithTag("Pickup"), p => p.transform.position == pickupPlace);
        Assert.Equal("0 / 2", Play.Shown<CountPickups>());
        // Contact right after being caught costs nothing, and after 3 s the red screen goes with a
        // new message.
        Touch(opponent);
        Assert.Equal(2, lives.healthPoints);
        Engine.Run(3);
        Assert.False(red.activeSelf);
        Assert.Equal("NEXT TRY!", Message);

        Engine.Run(5);
        Touch(opponent);
        Assert.Equal(1, lives.healthPoints);
        Assert.False(lives.live2.enabled);
        Engine.Run(8.1f);
        Touch(opponent);
        Assert.Equal("GAME OVER!", Message);
        // The main menu is expected to load more than 2.9 s and at most 3.1 s after game over.
        Engine.Run(2.9f);
        Assert.Equal("level_2", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Play.NoErrors();
    }

    [Fact]
    public void LookingAtThePauseTriggerTogglesWalkingAndShowsTheMinimap()
    {
        Level(2);
        var walker = Player.GetComponent<PlayerControllerScript>();
        var cameras = GameObject.FindGameObjectsWithTag("MinimapCamera").Select(c => c.GetComponent<Camera>()).ToArray();
        Assert.All(cameras, c => Assert.Equal(24f, c.orthographicSize));
        // Pitched 45 degrees about x, which in Unity's convention tilts the view downward.
        var down = Quaternion.Euler(45, 0, 0);

        // Look puts the player back at the level start and applies a rotation for one step;
        // Walking reports whether one further step moves the player.
        void Look(Quaternion rotation)
        {
            Player.transform.position = new Vector3(-1.5f, 0.01f, 2f);
            Player.transform.rotation = rotation;
            Engine.Step();
        }
        bool Walking()
        {
            Vector3 before = Player.transform.position;
            Engine.Step();
            return Player.transform.position != before;
        }

        Engine.Run(4);
        Look(down);
        Assert.True(Walking());
        Engine.Run(1);
        // Each look up then down is one toggle. The first toggle stops walking with the minimap
        // cameras off, the next restarts walking, and a toggle after 5 s finds the cameras on.
        Look(Quaternion.identity);
        Look(down);
        Assert.False(Walking());
        Assert.All(cameras, c => Assert.False(c.enabled));
        Look(Quaternion.identity);
        Look(down);
        Assert.True(Walking());

        Engine.Run(5);
        Look(Quaternion.identity);
        Look(down);
        Assert.All(cameras, c => Assert.True(c.enabled));

        var marker = GameObject.FindGameObjectWithTag("alien");
        // Pressing O is expected to put the alien marker on layer 0, and after the next toggle
        // walkSpeed should be 1; 10 s later the layer is 9 and walkSpeed is 2.
        Engine.Press(KeyCode.O);
        Engine.Step();
        Assert.Equal(0, marker.layer);
        Look(Quaternion.identity);
        Look(down);
        Assert.All(cameras, c => Assert.False(c.enabled));
        Assert.Equal(1f, walker.walkSpeed);
        Engine.Run(10);
        Assert.Equal(9, marker.layer);
        Assert.Equal(2f, walker.walkSpeed);

        // Set for one step and then cleared, the magnet trigger acts as a single press and has the
        // same layer effect as O.
        DInput.magnet_trigger = 1;
        Engine.Step();
        DInput.magnet_trigger = 0;
        Assert.Equal(0, marker.layer);
        Play.NoErrors();
    }

    [Fact]
    public void SwitchLowersTheNearestWallAndRaisesItAgain()
    {
        Level(2);
        var wall = GameObject.FindGameObjectsWithTag("Wall").First(w => w.transform.rotation.eulerAngles.y == 0 && w.transform.position.x > 0);
        var lever = Play.Tagged("Switch");
        // The lever is placed 0.6 units beside and 1.9 units below the chosen wall, which is
        // tagged Wall, unrotated and at positive x.
        lever.transform.position = wall.transform.position + new Vector3(0.6f, -1.9f, 0);
        Touch(lever);
        Play.Until(() => wall.transform.position.y < -4.9f, 20);
        Play.Until(() => wall.transform.position.y >= -0.011f, 20);
        Play.NoErrors();
    }
}
