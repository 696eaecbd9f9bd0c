/*
 * Builds one scene per row with level helper components on plain objects, loads it, and checks
 * their effects after the first frame, after half a second and after later runs of time. The rows
 * differ only in the scene name and the expected GUI height, so that height depends on which scene
 * is loaded. The build callback fills the locals the asserts read, so it has to have run by the
 * time Engine.Load returns.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HelperTests
{
    [Theory]
    [InlineData("level_1", 1.37f)]
    [InlineData("level_2", 1.61f)]
    public void LevelHelpersDoTheirWork(string scene, float guiHeight)
    {
        Play.Fresh();
        Canvas gui = null, success = null;
        Transform target = null, follower = null, spinner = null, hud = null;
        LineRenderer beam = null;
        BoxCollider wall = null;
        Engine.AddScene(scene, () =>
        {
            gui = new GameObject("GUI").AddComponent<Canvas>();
            gui.gameObject.AddComponent<EnableGUI>();
            success = new GameObject("Success").AddComponent<Canvas>();
            success.gameObject.AddComponent<DisableSuccesMessage>();

            target = new GameObject("Head").transform;
            target.position = new Vector3(3, 4, 5);
            target.localEulerAngles = new Vector3(20, 30, 0);
            var stick = new GameObject("Body").AddComponent<StickOnObject>();
            stick.objectToStickOn = target;
            stick.yawWithObject = true;
            stick.keepOwnPositionY = true;
            stick.transform.position = new Vector3(0, 1, 0);
            follower = stick.transform;

            beam = new GameObject("Laser").AddComponent<LineRenderer>();
            beam.gameObject.AddComponent<Laserpointer>();
            wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.transform.position = new Vector3(0, 0, 10);

            hud = new GameObject("Minimap").transform;
            hud.gameObject.AddComponent<DisableMouseRotation>();
            var minimap = Engine.Child(hud.gameObject, "MinimapCamera");
            minimap.tag = "MinimapCamera";
            minimap.AddComponent<Camera>();
            Engine.Child(hud.gameObject, "Eye").AddComponent<Camera>();

            var spin = new GameObject("Spin").AddComponent<Spinning>();
            spin.spinningSpeed = 2;
            spin.yawDegree = 90;
            spinner = spin.transform;
        });
        Engine.Load(scene);
        Engine.Step();

        Assert.Equal(guiHeight, gui.transform.position.y);
        Assert.False(gui.enabled);
        Assert.True(success.enabled);
        // The expected x and z come from the target at (3, 4, 5), while y stays at the follower's
        // own 1 because keepOwnPositionY is set.
        Assert.Equal(new Vector3(3, 1, 5), follower.position);
        // Yaw 30 is copied from the target's (20, 30, 0) angles, but its pitch of 20 is not.
        Assert.Equal(30f, follower.localEulerAngles.y, 3);
        Assert.Equal(0f, follower.localEulerAngles.x, 3);
        // The wall's box has the default size 1, so its face toward the laser is at z = 10 - 0.5 =
        // 9.5; the laser sits at the origin facing +z.
        Assert.Equal(new Vector3(0, 0, 9.5f), beam.GetPosition(1));
        Assert.False(beam.useWorldSpace);
        Assert.Single(hud.GetChild(0).GetComponents<Component>());
        Assert.Equal(2, hud.GetChild(1).GetComponents<Component>().Length);

        // With the wall lifted out of the beam to y = 50, the end point is expected at a fixed
        // 5000 along z.
        wall.transform.position = new Vector3(0, 50, 10);
        target.position = new Vector3(-1, 2, -3);
        Engine.Run(0.5f);
        Assert.Equal(new Vector3(0, 0, 5000), beam.GetPosition(1));
        Assert.Equal(new Vector3(-1, 1, -3), follower.position);
        // Expected yaw after 0.5 s: 90 + 0.02 * 180 = 93.6 degrees, checked to two places.
        Assert.Equal(90f + 0.02f * 180, spinner.localEulerAngles.y, 2);

        Engine.Run(2.5f);
        Assert.False(success.enabled);
        Assert.False(gui.enabled);
        Engine.Run(2.1f);
        Assert.True(gui.enabled);
        Play.NoErrors();
    }
}
