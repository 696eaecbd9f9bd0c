/*
 * Resets the engine, loads numbered level scenes, looks up objects and UI text, and steps frames
 * until a condition holds within a game-time budget. Fresh runs before any scene registers, so
 * each test gets seeded randomness and its own data folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene on a fresh stand-in engine and runs it.</summary>
static class Play
{
    public static void Level(int level)
    {
        Fresh();
        LevelScene.Register();
        Engine.Load("level_" + level);
    }

    public static void Fresh()
    {
        Engine.Reset();
        // A fixed seed makes random outcomes repeat across runs.
        UnityEngine.Random.seed = 7;
        // A new GUID folder under the temp path keeps each call's saved data apart.
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "maze-tests-" + Guid.NewGuid().ToString("N"));
    }

    public static GameObject Tagged(string tag) => GameObject.FindGameObjectWithTag(tag);
    public static UnityEngine.UI.Button Button(string tag) => Tagged(tag).GetComponent<UnityEngine.UI.Button>();
    public static T Find<T>() => Engine.Live<T>().FirstOrDefault();
    public static string Shown<T>() where T : Component => Find<T>().GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>Steps frames until the condition holds, failing after the given game seconds.</summary>
    public static void Until(Func<bool> condition, float seconds)
    {
        // For example, 2 seconds at a 0.02 s frame time allows 100 steps; the condition is checked
        // before each step, so a condition already true passes without stepping.
        for (int n = (int)(seconds / Engine.FrameTime); !condition(); n--)
        {
            Assert.True(n > 0, "condition not reached in " + seconds + " s");
            Engine.Step();
        }
    }

    public static void NoErrors() => Assert.Empty(Engine.Errors);
}
