// Stand-in for the Unity engine's player loop: the host's side (scenes, frames, prefabs, log). Plain .NET, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// What Unity does for the scripts: the host registers scenes by name in build order, loads
    /// one, makes prefabs, presses keys and steps frames of fixed game time.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Each Step advances game time by exactly this, whatever real time passes, while Unity's
        /// frames vary in length; Run(1) steps 50 frames.
        /// </summary>
        public const float FrameTime = 0.02f;
        public static readonly List<string> Log = new List<string>();
        public static bool Echo;
        public static bool HasQuit { get; internal set; }
        /// <summary>
        /// Files go under the system temp folder here, not under Unity's per-application data
        /// folder.
        /// </summary>
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "maze-game");

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static bool building;
        internal static long frame;
        internal static double time, levelStart;
        internal static string levelName = "";
        static int? pendingLoad;

        public static IEnumerable<string> Errors => Log.Where(l => l.StartsWith("ERROR"));

        public static void Reset()
        {
            sceneObjects.Clear(); behaviours.Clear(); routines.Clear(); destroyQueue.Clear(); scenes.Clear();
            touching.Clear(); pressed.Clear(); down.Clear(); Log.Clear();
            HasQuit = false; frame = 0; time = levelStart = 0; levelName = ""; pendingLoad = null;
            Network.isClient = Network.isServer = false; Network.isMessageQueueRunning = true;
            Networking.NetworkServer.Reset();
            Networking.NetworkManager.singleton = null;
            Networking.NetworkDiscovery.servers.Clear();
            MasterServer.listed = null; MasterServer.received.Clear();
            DInput.magnet_trigger = 0;
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        /// <summary>Loads a scene at once, as the player does for its first scene.</summary>
        public static void Load(string name)
        {
            RequestLoad(SceneIndex(name), name);
            if (pendingLoad != null) LoadPending();
        }

        internal static void RequestLoad(int index, object asked)
        {
            if (index < 0 || index >= scenes.Count)
                Debug.LogError("Scene '" + asked + "' couldn't be loaded because it has not been added to the build settings");
            else
                pendingLoad = index;
        }

        /// <summary>A prefab: an object outside the scene that Instantiate copies.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false);

        /// <summary>A child of a prefab or of a scene object, made on the same side.</summary>
        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name, parent.inScene);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / FrameTime); n > 0; n--) Step();
        }

        public static void Step()
        {
            frame++;
            time = frame * 0.02;
            down = pressed;
            pressed = new HashSet<KeyCode>();

            List<MonoBehaviour> pending;
            while ((pending = behaviours.Where(Startable).ToList()).Count > 0)
                foreach (var b in pending)
                    if (Startable(b)) { b.started = true; Send(b, "Start"); }

            foreach (var b in behaviours.ToList())
                if (b.started && Runs(b)) Send(b, "Update");

            foreach (var c in routines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.waitFor != null && !c.waitFor.done || frame < c.wakeFrame || time < c.wakeTime - 1e-6) continue;
                c.waitFor = null;
                Advance(c);
            }
            routines.RemoveAll(c => c.done);

            foreach (var agent in Live<NavMeshAgent>().Where(a => a.enabled)) agent.Walk(FrameTime);
            Contacts();

            foreach (var o in destroyQueue.ToList())
            {
                if (o is GameObject g) DestroyTree(g);
                else if (o is Component c && !(c is Transform) && !c.destroyed)
                {
                    c.destroyed = true;
                    c.owner.components.Remove(c);
                    if (c is MonoBehaviour mb) behaviours.Remove(mb);
                }
            }
            destroyQueue.Clear();
            if (pendingLoad != null) LoadPending();
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        static bool Startable(MonoBehaviour b) => b.awoken && !b.started && Runs(b);

        static void LoadPending()
        {
            int index = pendingLoad.Value;
            pendingLoad = null;
            foreach (var g in sceneObjects.ToList())
                if (g.transform.parent == null && !g.persistent) DestroyTree(g);
            destroyQueue.Clear();
            touching.Clear();
            var survivors = behaviours.ToList();
            levelName = scenes[index].name;
            levelStart = time;
            building = true;
            try { scenes[index].build(); }
            finally { building = false; }
            foreach (var b in behaviours.ToList())
                if (!b.awoken && b.gameObject.activeInHierarchy) Awake(b);
            foreach (var b in survivors) Send(b, "OnLevelWasLoaded", index);
        }

        static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Transform child in g.transform) DestroyTree(child.gameObject);
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            g.transform.SetParent(null, false);
            sceneObjects.Remove(g);
            behaviours.RemoveAll(b => b.owner == g);
        }

        /// <summary>The components of that kind on the active objects of the scene.</summary>
        public static IEnumerable<T> Live<T>() =>
            sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        // ---- components and messages

        internal static void Attach(Component c)
        {
            if (c is MonoBehaviour mb && c.owner.inScene) behaviours.Add(mb);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) { mb.awoken = true; Send(mb, "Awake"); }
        }

        internal static void AwakeTree(GameObject g)
        {
            if (building || !g.inScene || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToList()) Awake(c);
            foreach (Transform child in g.transform) AwakeTree(child.gameObject);
        }

        /// <summary>Ends the coroutines of behaviours whose object is no longer active.</summary>
        internal static void StopInactiveRoutines()
        {
            foreach (var c in routines) if (!c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        /// <summary>Calls a message method by name, public or not, in the class or its bases.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message, args.Length);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(b, args) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        internal static void SendAll(GameObject g, string message, params object[] args)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Send(b, message, args);
        }

        internal static void SendToScene(string message)
        {
            foreach (var b in behaviours.ToList()) if (!b.destroyed) Send(b, message);
        }

        static void Report(Exception e)
        {
            var where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
        }

        internal static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Report(e); return; }
            c.wakeFrame = frame + 1;
            c.wakeTime = 0;
            if (c.routine.Current is WaitForSeconds w) c.wakeTime = time + w.seconds;
            else if (c.routine.Current is Coroutine other) c.waitFor = other;
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        // ---- Instantiate

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (!source) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            if (position != null) copy.transform.position = position.Value;
            if (rotation != null) copy.transform.rotation = rotation.Value;
            AwakeTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.activeSelf };
            map[source] = copy;
            if (source.transform.GetType() != typeof(Transform)) copy.AddComponent(source.transform.GetType());
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            foreach (var c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.owner = copy;
                copy.components.Add(n);
                Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // Serialized fields (public, or marked SerializeField) are copied as Unity does; references
        // into the copied hierarchy point at the copy's own parts.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                // A copied UnityEvent comes out empty here, while Unity's Instantiate keeps its
                // persistent listeners.
                case UnityEvent e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                    return copy;
                // Lists and other serializable class values stay shared by reference between
                // original and copy here, while Unity's Instantiate gives the copy its own.
                default: return value;
            }
        }

        // ---- contacts

        static void Contacts()
        {
            // Only entering is reported: pairs that stay in contact or separate get no
            // OnTriggerStay, OnTriggerExit, OnCollisionStay or OnCollisionExit, unlike Unity, and
            // contact means overlapping boxes.
            var colliders = Live<Collider>().Where(c => c.enabled).Select(c => (c, box: c.Bounds())).ToList();
            var now = new HashSet<(int, int)>();
            var fresh = new List<(Collider, Collider)>();
            foreach (var (a, boxA) in colliders)
            {
                if (!Moves(a)) continue;
                foreach (var (b, boxB) in colliders)
                {
                    if (a == b || a.transform.root == b.transform.root || !boxA.Overlaps(boxB)) continue;
                    var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                    if (now.Add(key) && !touching.Contains(key)) fresh.Add((a, b));
                }
            }
            touching = now;
            foreach (var (a, b) in fresh)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a.gameObject, "OnTriggerEnter", b);
                    SendAll(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    SendAll(a.gameObject, "OnCollisionEnter", new Collision(b));
                    SendAll(b.gameObject, "OnCollisionEnter", new Collision(a));
                }
            }
        }

        static bool Moves(Collider c)
        {
            for (var t = c.transform; t != null; t = t.parent)
                if (t.GetComponent<CharacterController>() != null || t.GetComponent<NavMeshAgent>() != null) return true;
            return false;
        }
    }
}
