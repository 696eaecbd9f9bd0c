/*
 * Drives the menus by gaze. Buttons are thin boxes at depth 5 carrying a Seen recorder, and a head
 * transform is turned toward one so the menu's raycaster finds it. The tests advance the engine
 * clock to check three things: entering and leaving are reported at once, a click fires only after
 * about two seconds of steady gaze, and a click loads the next scene or quits. Menus.InterLevel
 * builds the scoreboard, the hidden name dialog and the gaze keyboard that the highscore tests
 * use, together with a SQLite file they fill directly.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Records what the gaze sends to a button, and the application's quit.</summary>
public class Seen : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Counted per button, so a test can see that leaving one key reports exactly one exit.
    /// </summary>
    public int entered, exited;
    /// <summary>
    /// Static, so it outlives the object that quits; tests set it to false before they check it.
    /// </summary>
    public static bool quit;
    public void OnPointerEnter(PointerEventData eventData) => entered++;
    public void OnPointerExit(PointerEventData eventData) => exited++;
    void OnApplicationQuit() => quit = true;
}

static class Menus
{
    /// <summary>
    /// Builds a gaze target at (x, 0, 5) with a 1 by 1 collider only 0.1 deep, so a ray from a head
    /// at the origin meets it at the given x. Seen records pointer events and the Button carries
    /// the clicks.
    /// </summary>
    public static Button Key(string name, string tag, float x, GameObject parent = null)
    {
        // With a parent the key becomes its child, as the keyboard keys hang under the name
        // dialog.
        var go = parent == null ? new GameObject(name) : Engine.Child(parent, name);
        go.tag = tag;
        go.transform.position = new Vector3(x, 0, 5);
        go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
        go.AddComponent<Seen>();
        return go.AddComponent<Button>();
    }

    /// <summary>
    /// Pitching the head to -90 degrees turns it away from every key in the plane z = 5. Otherwise
    /// the yaw is atan2(x, 5) in degrees, e.g. about 30.96 for the key at x = 3, which points the
    /// forward ray at that key's centre.
    /// </summary>
    public static void Look(Transform head, Button at) =>
        head.rotation = at == null ? Quaternion.Euler(-90, 0, 0)
            : Quaternion.Euler(0, (float)(Math.Atan2(at.transform.position.x, 5) * 180 / Math.PI), 0);

    public static void Gaze(Transform head, Button at)
    {
        Look(head, at);
        // 2.02 seconds is just past the two-second dwell: the tests see no click at 1.9 seconds of
        // gaze and a click by 2.1.
        Engine.Run(2.02f);
    }

    /// <summary>The inter-level menu with its scoreboard, entry dialog and gaze keyboard.</summary>
    public static void InterLevel(bool network)
    {
        // The tests read the table only through the ScoreBoardName and ScoreBoardTime tags on
        // these two texts.
        var board = new GameObject("Scoreboard");
        Engine.Child(board, "Names").AddComponent<Text>().tag = "ScoreBoardName";
        Engine.Child(board, "Times").AddComponent<Text>().tag = "ScoreBoardTime";
        var dialog = new GameObject("HighscoreEnter") { tag = "HighscoreEnter" };
        // The dialog starts hidden. The tests expect it shown when the time qualifies and
        // destroyed otherwise.
        dialog.SetActive(false);
        // Only the highscore component differs between network and single player, and both get the
        // same dialog.
        if (network) board.AddComponent<HighscoreNetwork>().highscoreEnter = dialog;
        else board.AddComponent<Highscore>().highscoreEnter = dialog;
        var keyboard = dialog.AddComponent<KeyboardButtonClick>();
        keyboard.scoreboard = board;
        keyboard.nameInput = Engine.Child(dialog, "Name").AddComponent<InputField>();
        float x = -4;
        // x++ places A, B, Backspace and Enter under the dialog at x = -4 to -1, then NextLevel at
        // 0 and EndButton at 1 outside it. Destroying the dialog therefore leaves those two in
        // place.
        foreach (var name in new[] { "A", "B", "Backspace", "Enter" }) Wire(Key(name, "Button", x++, dialog), keyboard);
        Wire(Key("NextLevel", "NextLevel", x++), keyboard);
        Wire(Key("EndButton", "EndButton", x++), keyboard);
        // The keyboard head starts turned away, so nothing is gazed at until a test aims it.
        new GameObject("Head").AddComponent<RaycastingForKeyboard>().transform.rotation = Quaternion.Euler(-90, 0, 0);
    }

    /// <summary>
    /// Every key calls the same updateTextField with its own object, which is how the handler tells
    /// the keys apart.
    /// </summary>
    static void Wire(Button key, KeyboardButtonClick keyboard) => key.onClick.AddListener(() => keyboard.updateTextField(key.gameObject));
}

public class MenuTests
{

    [Fact]
    public void SplashShowsTheSecondPictureThenLoadsSceneOne()
    {
        Play.Fresh();
        var second = new Texture2D(1, 1);
        GUITexture screen = null;
        Engine.AddScene("Splash", () =>
        {
            screen = new GameObject("Splash").AddComponent<GUITexture>();
            screen.gameObject.AddComponent<startScreen>().secondTexture = second;
        });
        Engine.AddScene("MainMenu", () => { });
        Engine.Load("Splash");
        // The times add up: no texture after 1.9 s, the second texture by 2.1 s, still the splash
        // at 4.9 s, and MainMenu by 5.1 s.
        Engine.Run(1.9f);
        Assert.Null(screen.texture);
        Engine.Run(0.2f);
        Assert.Same(second, screen.texture);
        Engine.Run(2.8f);
        Assert.Equal("Splash", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Theory]
    [InlineData("main", "SinglePlayerButton")]
    [InlineData("single", "StartButton")]
    public void GazingTwoSecondsAtStartLoadsLevelOne(string menu, string startTag)
    {
        Play.Fresh();
        Transform head = null;
        Engine.AddScene("Menu", () =>
        {
            Menus.Key("Start", startTag, 0);
            Menus.Key("End", "EndButton", 3);
            var go = new GameObject("Head");
            if (menu == "main") go.AddComponent<RaycastingForMainMenu>();
            else go.AddComponent<RaycastingForSinglePlayerMenu>();
            head = go.transform;
        });
        LevelScene.Register();
        Engine.Load("Menu");
        var start = Play.Button(startTag);
        var seen = start.GetComponent<Seen>();
        // One step looking at Start reports one enter, and one step looking away reports one exit,
        // without any click.
        Menus.Look(head, start);
        Engine.Step();
        Assert.Equal(1, seen.entered);
        Menus.Look(head, null);
        Engine.Step();
        Assert.Equal(1, seen.exited);

        var end = Play.Button("EndButton");
        int ends = 0;
        end.onClick.AddListener(() => ends++);
        // 3.5 s of steady gaze on End gives exactly one click, so the dwell does not repeat while
        // the gaze stays.
        Menus.Look(head, end);
        Engine.Run(3.5f);
        Assert.Equal(1, ends);

        // Turning straight from End to Start reports End's exit, and Start loads level_1 only
        // after the gaze has stayed past two seconds.
        Menus.Look(head, start);
        Engine.Run(1.9f);
        Assert.Equal(1, end.GetComponent<Seen>().exited);
        Assert.Equal("Menu", Application.loadedLevelName);
        Engine.Run(0.2f);
        Assert.Equal("level_1", Application.loadedLevelName);
    }

    [Fact]
    public void InterLevelMenuGoesOnToTheNextLevelOrEnds()
    {
        Play.Fresh();
        Transform head = null;
        Engine.AddScene("InterLevelMenu", () =>
        {
            Menus.Key("Next", "NextLevel", 0);
            Menus.Key("End", "EndButton", 3);
            head = new GameObject("Head").AddComponent<RaycastInterLevelMenu>().transform;
        });
        LevelScene.Register();
        // With level_3 recorded as the last level played, NextLevel loads level_4, one past it.
        LastLevel.setLastLevel("level_3");
        Engine.Load("InterLevelMenu");
        Seen.quit = false;
        int ends = 0;
        Play.Button("EndButton").onClick.AddListener(() => ends++);
        // Gazing at End both fires the click and quits: Seen.quit shows that OnApplicationQuit ran
        // and Engine.HasQuit shows that the quit was requested.
        Menus.Look(head, Play.Button("EndButton"));
        Engine.Run(3.5f);
        Assert.Equal(1, ends);
        Assert.True(Seen.quit);
        Assert.True(Engine.HasQuit);

        Menus.Look(head, null);
        Engine.Step();
        Menus.Gaze(head, Play.Button("NextLevel"));
        Assert.Equal("level_4", Application.loadedLevelName);
    }
}

public class HighscoreTests
{
    /// <summary>
    /// The menu's first load creates this file, as asserted below, and Insert writes rows straight
    /// into it.
    /// </summary>
    static string Database => Path.Combine(Application.persistentDataPath, "highscore.s3db");
    /// <summary>
    /// Null once no KeyboardButtonClick is left, which the tests read as the dialog having been
    /// destroyed.
    /// </summary>
    static GameObject Dialog => Play.Find<KeyboardButtonClick>()?.gameObject;
    static string Names => Play.Tagged("ScoreBoardName").GetComponent<Text>().text;
    static string Times => Play.Tagged("ScoreBoardTime").GetComponent<Text>().text;

    /// <summary>
    /// Records a finished level with a time of 0 hours, mins minutes and secs seconds, then loads
    /// the inter-level menu and steps once before the tests read it.
    /// </summary>
    static void Open(bool network, string level, int mins, int secs)
    {
        LastLevel.setLastLevel(level);
        LastLevel.setLastHours(0);
        LastLevel.setLastMins(mins);
        LastLevel.setLastSecs(secs);
        Engine.Load("InterLevelMenu");
        Engine.Step();
    }

    /// <summary>
    /// Adds one row for the level with 0 hours, 0 minutes and secs seconds, passing the values as
    /// parameters.
    /// </summary>
    static void Insert(string name, int level, int secs)
    {
        using var db = new SqliteConnection("Data Source=" + Database);
        db.Open();
        var insert = db.CreateCommand();
        insert.CommandText = "INSERT INTO highscore (Name, Hour, Min, Sec, Level) VALUES ($name, 0, 0, $sec, $level)";
        insert.Parameters.AddWithValue("$name", name);
        insert.Parameters.AddWithValue("$sec", secs);
        insert.Parameters.AddWithValue("$level", level);
        insert.ExecuteNonQuery();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheLevelsTableShowsTheTenFastestAndTheDialogOpensForAQualifyingTime(bool network)
    {
        Play.Fresh();
        Engine.AddScene("InterLevelMenu", () => Menus.InterLevel(network));
        // On an empty table the boards show only their headers and any time qualifies, so the
        // dialog opens.
        Open(network, "level_2", 1, 5);
        Assert.True(File.Exists(Database));
        Assert.Equal("Name", Names);
        Assert.Equal("Time", Times);
        Assert.True(Dialog.activeSelf);

        // Level 2 gets twelve times from 22 s down to 11 s. Level 3 gets one faster time that must
        // not appear in level 2's table.
        for (int i = 12; i >= 1; i--) Insert("P" + i, 2, 10 + i);
        Insert("Other", 3, 1);
        // 1:05 is 65 s, slower than all ten kept times, so there is no dialog. The table lists P1
        // to P10 fastest first, from 00:00:11 to 00:00:20, dropping P11, P12 and the level 3 row.
        Open(network, "level_2", 1, 5);
        Assert.Null(Dialog);
        Assert.Equal("Name\n" + string.Join("\n", Enumerable.Range(1, 10).Select(i => "P" + i)), Names);
        Assert.StartsWith("Time\n00:00:11\n00:00:12\n", Times);
        Assert.EndsWith("\n00:00:20", Times);

        // Five seconds beats the fastest kept time, so the dialog opens again.
        Open(network, "level_2", 0, 5);
        Assert.True(Dialog.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void GazeKeyboardTypesANameThatEnterStores()
    {
        Play.Fresh();
        Engine.AddScene("InterLevelMenu", () => Menus.InterLevel(false));
        LevelScene.Register();
        Open(false, "level_2", 1, 5);
        var dialog = Dialog;
        var input = dialog.GetComponentInChildren<InputField>();
        // Finds a keyboard key among the dialog's direct children by name.
        Button Key(string name) => dialog.transform.Cast<Transform>().Select(t => t.GetComponent<Button>()).First(b => b && b.name == name);
        var head = Play.Find<RaycastingForKeyboard>().transform;

        // Gazing at B for 1.5 s and then at A restarts the dwell. After 1.9 s on A nothing is
        // typed and B has its exit; 0.2 s more types A.
        Menus.Look(head, Key("B"));
        Engine.Run(1.5f);
        Menus.Look(head, Key("A"));
        Engine.Run(1.9f);
        Assert.Equal("", input.text);
        Assert.Equal(1, Key("B").GetComponent<Seen>().exited);
        Engine.Run(0.2f);
        Menus.Gaze(head, Key("B"));
        Assert.Equal("AB", input.text);
        Key("Backspace").onClick.Invoke();
        Assert.Equal("A", input.text);
        // From "A", twelve B clicks leave 11 characters, A and ten B, so the field stops growing
        // at that length.
        for (int i = 0; i < 12; i++) Key("B").onClick.Invoke();
        Assert.Equal("ABBBBBBBBBB", input.text);

        input.text = "";
        // An empty name leaves the dialog open. A real name is stored, and a step later the dialog
        // is destroyed and the table shows the name with the 1:05 set by Open.
        Key("Enter").onClick.Invoke();
        Assert.True(dialog.activeSelf);
        input.text = "AB";
        Key("Enter").onClick.Invoke();
        Engine.Step();
        Assert.True(dialog == null);
        Assert.Equal("Name\nAB", Names);
        Assert.Equal("Time\n00:01:05", Times);

        Seen.quit = false;
        Play.Button("EndButton").onClick.Invoke();
        Assert.True(Engine.HasQuit);
        Play.Button("NextLevel").onClick.Invoke();
        Engine.Step();
        Assert.Equal("level_3", Application.loadedLevelName);
        Play.NoErrors();

        // After level_10, NextLevel leads back to MainMenu instead of a further level.
        LastLevel.setLastLevel("level_10");
        Engine.Load("InterLevelMenu");
        Play.Button("NextLevel").onClick.Invoke();
        Engine.Step();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
