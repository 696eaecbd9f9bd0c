/*
 * Plays one level headless: it loads level_N from the first argument, then prints each simulated
 * second's level name and every enabled, non-empty text.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Runs one single-player level headless: dotnet run --project example -- LEVEL SECONDS
int level = args.Length > 0 ? int.Parse(args[0]) : 1;
float seconds = args.Length > 1 ? float.Parse(args[1]) : 30;

Engine.Echo = true;
LevelScene.Register();
Engine.Load("level_" + level);
// A fractional count rounds down: 2.5 prints two seconds.
for (int second = 1; second <= seconds; second++)
{
    Engine.Run(1);
    var texts = Engine.Live<Text>().Where(t => t.enabled && t.text.Length > 0).Select(t => t.name + ": " + t.text);
    Console.WriteLine("[" + second + " s] " + Application.loadedLevelName + " | " + string.Join(" | ", texts));
}
