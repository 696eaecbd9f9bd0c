// Stand-in for Unity's runtime services and plain components (Application, Time, Input, Debug, Camera, ...): plain .NET, not Unity's code.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName => Engine.levelName;
        public static void LoadLevel(string name) => Engine.RequestLoad(Engine.SceneIndex(name), name);
        public static void LoadLevel(int index) => Engine.RequestLoad(index, index);

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
        }

        public static void Quit()
        {
            Engine.SendToScene("OnApplicationQuit");
            Engine.HasQuit = true;
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        public static float time => (float)Engine.time;
        public static float timeSinceLevelLoad => (float)(Engine.time - Engine.levelStart);
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Engine.Write("ERROR: " + message);
        /// <summary>
        /// Nothing is drawn: the two ends go out as text and the color is ignored, whereas Unity
        /// draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) => Engine.Write("DrawLine " + start + " " + end);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class Canvas : Behaviour { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored in this stub; Unity makes a texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
    }

    public class LineRenderer : Component
    {
        public bool useWorldSpace = true;
        Vector3[] positions = new Vector3[0];
        float startWidth, endWidth;

        public void SetVertexCount(int count) => positions = positions.Concat(new Vector3[System.Math.Max(0, count - positions.Length)]).Take(count).ToArray();
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.levelName };
    }
}
