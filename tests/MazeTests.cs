/*
 * Checks the maze generator from outside, by reading the wall objects it leaves under "Maze" and
 * the tagged objects it places after a level loads and the engine steps once. The first test walks
 * the cell grid through its opened walls to prove every cell can be reached. It then checks the
 * exit, the floor tiles, the player start and the per-level objects. The rule tests build their
 * own scenes through Engine.AddScene, varying the scene name, width and row count. They count
 * carved walls, opponents, dark ways and switches against the level number read from the scene
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class MazeTests
{
    [Fact]
    public void Level2BuildsAFullyConnectedMazeWithItsObjects()
    {
        Play.Level(2);
        Engine.Step();
        var maze = Play.Tagged("MazeGenerator").GetComponent<Maze>();
        Assert.Equal(6, maze.x_size);
        Assert.Equal(5, maze.y_size);

        var walls = GameObject.Find("Maze").transform.Cast<Transform>().Select(t => t.gameObject).ToList();
        // The child count is 7 * 5 + 6 * 6 - 1 = 35 + 36 - 1 = 70 wall objects for the 6 by 5
        // grid.
        Assert.Equal(7 * 5 + 6 * 6 - 1, walls.Count);
        // Joining 30 cells needs at least 29 opened walls. With exactly 29 inactive and all 30
        // cells reached below, the passages form a tree with no loops and no cut-off cell.
        Assert.Equal(6 * 5 - 1, walls.Count(w => !w.activeSelf));

        // Breadth-first search from cell 0: the set holds every cell already reached and the queue
        // the ones still to expand.
        var reached = new HashSet<int> { 0 };
        var open = new Queue<int>(reached);
        while (open.Count > 0)
        {
            int c = open.Dequeue();
            // Cells are numbered row by row, 6 to a row, so east and west neighbours differ by 1
            // and north and south ones by 6. Each neighbour is paired with the wall of cell c that
            // must be open to step there.
            var ways = new List<(int, GameObject)> { (c + 1, maze.cells[c].West), (c - 1, maze.cells[c].East), (c + 6, maze.cells[c].North), (c - 6, maze.cells[c].South) };
            // A step counts only inside 0..29, through a wall object that exists and is inactive.
            // HashSet.Add returns false for a cell already reached, so no cell is queued twice.
            foreach (var (next, wall) in ways)
                if (next >= 0 && next < 30 && wall != null && !wall.activeSelf && reached.Add(next)) open.Enqueue(next);
        }
        Assert.Equal(30, reached.Count);

        // Cell 5, the last of the first row, has no South wall object at all.
        Assert.True(maze.cells[5].South == null);
        var exit = Play.Tagged("Exit").transform;
        Assert.Equal(new Vector3(19, 0, -4), exit.position);
        Assert.Equal(90f, exit.rotation.eulerAngles.y, 3);

        Assert.Equal(7 * 5, GameObject.FindGameObjectsWithTag("Boden").Length);
        Assert.Null(Play.Tagged("MainCamera"));
        Assert.Equal(new Vector3(-1.5f, 0.01f, 2f), Play.Tagged("Player").transform.position);
        // Two pickups here fits the rule checked below that the pickup total equals the level
        // number.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Pickup").Length);
        Assert.Single(GameObject.FindGameObjectsWithTag("opponent"));
        Assert.NotNull(GameObject.Find("opponent0"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Switch"));
        Assert.NotNull(GameObject.Find("darkWay0"));
        Play.NoErrors();
    }
}

public class MazeRuleTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AOneRowMazeIsCarvedThrough(bool network)
    {
        Play.Fresh();
        string scene = network ? "multiplayer_1" : "level_1";
        Engine.AddScene(scene, () =>
        {
            // The single-player scene is a 9 by 1 maze. The network scene keeps
            // Multiplayer.Level's 10 columns and only overrides the row count to 1.
            if (!network) { LevelScene.Build(9, 1); return; }
            Multiplayer.Level();
            Play.Find<MazeNetwork>().y_size = 1;
        });
        // Loading and stepping run on a worker task, so a carve that never finishes fails the test
        // after 10 seconds instead of hanging it.
        Assert.True(Task.Run(() => { Engine.Load(scene); Engine.Step(); }).Wait(10000), "the carve does not end");
        int x = network ? 10 : 9;
        // A single row of x cells is joined only by opening the x - 1 walls between neighbours,
        // e.g. 8 for the 9-cell row.
        Assert.Equal(x - 1, GameObject.Find("Maze").transform.Cast<Transform>().Count(w => !w.gameObject.activeSelf));
    }

    [Theory]
    [InlineData("level_1", 5, 0, 0, 0)]
    [InlineData("level_3", 10, 2, 3, 1)]
    [InlineData("level_4", 18, 3, 5, 2)]
    [InlineData("multiplayer_1", 18, 1, 5, 0)]
    public void SizeAndLevelSetTheNumbersOfThings(string scene, int xSize, int opponents, int darkWays, int switches)
    {
        Play.Fresh();
        Engine.AddScene(scene, () => LevelScene.Build(xSize, 3));
        Engine.Load(scene);
        Engine.Step();
        // The level is the last character of the scene name taken as a digit: '4' - '0' gives 4
        // for "level_4", and "multiplayer_1" counts as level 1.
        int level = scene[scene.Length - 1] - '0';
        Assert.Equal(level, Play.Find<CountPickups>().totalPickupables);
        Assert.Equal(opponents, GameObject.FindGameObjectsWithTag("opponent").Length);
        // Counts which of darkWay0 to darkWay6 exist, so at most 7 can be seen.
        Assert.Equal(darkWays, Enumerable.Range(0, 7).Count(i => GameObject.Find("darkWay" + i) != null));
        Assert.Equal(switches, GameObject.FindGameObjectsWithTag("Switch").Length);
    }
}
