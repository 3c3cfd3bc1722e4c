// Stands in for the Unity player loop. Host is the handle through which the start program and tests run frames,
// build what a scene or prefab would hold, and play the device (focus, pause, network).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly object sync = new object();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        private static readonly List<(AsyncOperation operation, int buildIndex, int framesLeft)> pendingLoads = new List<(AsyncOperation, int, int)>();
        private static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly List<Action> nextUpdate = new List<Action>();

        /// <summary>Scene names by build index: 0 the loader (GameLoader), 1 the main menu; the others are loaded by name.</summary>
        public static string[] BuildScenes =
        {
            "Loader", "Main", "SimpleArena", "SimpleArena1", "DeathArena", "KillTheKingArena", "SmashArena",
            "TeamArena", "TeamArena3", "TeamArena4", "DuelSelect", "DuelArena", "OfflineArena", "Tutorial", "Bubbles"
        };

        /// <summary>What a scene holds, by scene name: called when the scene loads, to create its objects.</summary>
        public static readonly Dictionary<string, Action> SceneSetups = new Dictionary<string, Action>();

        /// <summary>Seconds of game time that one frame advances.</summary>
        public static float FrameTime = 0.02f;

        /// <summary>Frames that a scene load takes from its request to its activation.</summary>
        public static int SceneLoadFrames = 4;

        /// <summary>Every message logged through Debug, in order.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Whether Debug messages are also written to the console.</summary>
        public static bool EchoLog = true;

        internal static int ActiveSceneIndex;
        internal static int ActiveSceneHandle = 1;
        private static int sceneLoadCount = 1;

        internal static float time;
        internal static float unscaledTime;
        internal static float deltaTime;
        internal static float unscaledDeltaTime;
        internal static float fixedTime;
        internal static int frameCount;
        internal static float timeScale = 1f;
        internal static float fixedDeltaTime = 0.02f;
        internal static float levelLoadTime;

        public static Scene ActiveScene
        {
            get { return SceneManager.GetActiveScene(); }
        }

        /// <summary>Runs one frame: scene loads, FixedUpdate, Start, Update, coroutines, LateUpdate, end of frame, destruction.</summary>
        public static void Frame()
        {
            frameCount++;
            unscaledDeltaTime = FrameTime;
            deltaTime = FrameTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;

            AdvanceSceneLoads();

            while (fixedTime + fixedDeltaTime <= time + 1e-6f && timeScale > 0f)
            {
                fixedTime += fixedDeltaTime;
                Send("FixedUpdate");
                Coroutines.Resume(Behaviours(), "FixedUpdate");
            }

            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Messages.Call(behaviour, "Start");
                }
            }

            List<Action> due;
            lock (nextUpdate)
            {
                due = nextUpdate.ToList();
            }

            foreach (Action action in due)
            {
                lock (nextUpdate)
                {
                    nextUpdate.Remove(action);
                }

                action();
            }

            Send("Update");
            // As in Unity, Invoke runs on objects deactivated since (only destruction cancels it).
            foreach (MonoBehaviour behaviour in AllBehaviours())
            {
                if (behaviour.invocations.Count > 0)
                {
                    behaviour.RunDueInvocations();
                }
            }

            Coroutines.Resume(Behaviours(), "Update");
            Send("LateUpdate");
            Coroutines.Resume(Behaviours(), "EndOfFrame");
            DestroyDue();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the condition holds; false if it still does not after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }

                Frame();
            }

            return condition();
        }

        /// <summary>Runs frames for that many seconds of game time.</summary>
        public static void RunFor(float seconds)
        {
            float end = time + seconds;
            while (time < end)
            {
                Frame();
            }
        }

        /// <summary>Runs the action in the next frame, just before Update, as the event system delivers a touch or a click.
        /// Any thread may call it: the action runs on the thread that runs the frames, as Unity's main thread.</summary>
        public static void OnNextUpdate(Action action)
        {
            lock (nextUpdate)
            {
                nextUpdate.Add(action);
            }
        }

        /// <summary>Makes Input.GetKeyDown true for the key during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.PressKey(key);
        }

        /// <summary>The touches Input reports during the next frame.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        /// <summary>Makes a GameObject tree the prefab that Resources.Load finds under that path (as an asset, outside the scene).</summary>
        public static GameObject RegisterPrefab(string path, GameObject prefab)
        {
            MarkAsset(prefab.transform);
            prefab.activeSelfFlag = true;
            resources[path] = prefab;
            return prefab;
        }

        /// <summary>Makes any object the asset that Resources.Load finds under that path.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        internal static Object FindResource(string path)
        {
            resources.TryGetValue(path, out Object found);
            return found;
        }

        /// <summary>Sends a message (e.g. OnTriggerEnter2D) to every script on the object, as the engine would.</summary>
        public static void SendMessage(GameObject target, string message, object argument = null)
        {
            foreach (Component component in target.components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    Messages.Call(behaviour, message, argument);
                }
            }
        }

        /// <summary>The application gains or loses focus (OnApplicationFocus), as when the player leaves for another app.</summary>
        public static void SetFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        /// <summary>The application is paused or resumed (OnApplicationPause).</summary>
        public static void SetPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
        }

        /// <summary>Destroys every object and clears scenes, resources, time and logs: a fresh player for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }

            lock (sync)
            {
                objects.Clear();
            }

            pendingDestroys.Clear();
            pendingLoads.Clear();
            lock (nextUpdate)
            {
                nextUpdate.Clear();
            }

            resources.Clear();
            SceneSetups.Clear();
            SceneManager.ClearSceneLoaded();
            Log.Clear();
            time = unscaledTime = deltaTime = unscaledDeltaTime = fixedTime = levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            ActiveSceneIndex = 0;
            ActiveSceneHandle = sceneLoadCount = 1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.OpenedUrls.Clear();
            AndroidJavaObject.RecordedCalls.Clear();
            Input.Reset();
            Screen.SetSize(1280, 720);
            PlayerPrefs.Reload();
            Resources.ClearCache();
        }

        private static void MarkAsset(Transform t)
        {
            t.gameObject.isAsset = true;
            foreach (Transform child in t.children)
            {
                MarkAsset(child);
            }
        }

        private static void Broadcast(string message, object argument)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Messages.Call(behaviour, message, argument);
            }
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    Messages.Call(behaviour, message);
                }
            }
        }

        internal static List<GameObject> AllObjects()
        {
            lock (sync)
            {
                return objects.ToList();
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return AllObjects().Where(go => !go.isAsset && !go.destroyed);
        }

        private static IEnumerable<MonoBehaviour> AllBehaviours()
        {
            return SceneObjects().SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>().ToList();
        }

        /// <summary>The enabled scripts on active objects, in creation order.</summary>
        private static List<MonoBehaviour> Behaviours()
        {
            return AllBehaviours().Where(b => b.isActiveAndEnabled).ToList();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject))
            {
                return SceneObjects().Where(go => go.activeInHierarchy).ToList();
            }

            return SceneObjects()
                .Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.ToArray())
                .Where(c => !c.destroyed && type.IsInstanceOfType(c))
                .ToList();
        }

        internal static Object FindById(int id)
        {
            foreach (GameObject go in AllObjects())
            {
                if (go.GetInstanceID() == id)
                {
                    return go;
                }

                Component component = go.components.FirstOrDefault(c => c.GetInstanceID() == id);
                if (component != null)
                {
                    return component;
                }
            }

            return null;
        }

        internal static int RootIndex(GameObject go)
        {
            return SceneObjects().Where(o => o.transform.parent == null).ToList().IndexOf(go);
        }

        internal static void Register(GameObject go)
        {
            lock (sync)
            {
                objects.Add(go);
            }
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObjectRef = go;
            go.components.Add(component);
            return component;
        }

        /// <summary>Awake and OnEnable for a script added to an active object.</summary>
        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour && component.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.awoken = true;
                Messages.Call(behaviour, "Awake");
            }

            if (behaviour.enabledFlag && !behaviour.enableCalled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.enableCalled = true;
                Messages.Call(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                Messages.Call(behaviour, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.activeInHierarchy != active)
            {
                return;
            }

            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (active)
                {
                    Wake(behaviour);
                }
                else
                {
                    Disable(behaviour);
                    behaviour.StopAllCoroutines();
                }
            }

            foreach (Transform child in go.transform.children.ToArray())
            {
                ActivationChanged(child.gameObject, active);
            }
        }

        internal static void EnabledChanged(Behaviour component)
        {
            if (!(component is MonoBehaviour behaviour) || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }

            if (behaviour.enabledFlag)
            {
                Wake(behaviour);
            }
            else
            {
                Disable(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            pendingDestroys.Add((target, time + delay));
        }

        private static void DestroyDue()
        {
            foreach (var pending in pendingDestroys.ToList())
            {
                if (pending.time <= time)
                {
                    pendingDestroys.Remove(pending);
                    if (!pending.target.destroyed)
                    {
                        DestroyNow(pending.target);
                    }
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            switch (target)
            {
                case GameObject go:
                    var tree = new List<GameObject>();
                    CollectTree(go.transform, tree);
                    foreach (GameObject node in tree)
                    {
                        foreach (MonoBehaviour behaviour in node.components.OfType<MonoBehaviour>().ToArray())
                        {
                            Disable(behaviour);
                        }
                    }

                    foreach (GameObject node in tree)
                    {
                        foreach (Component component in node.components.ToArray())
                        {
                            DestroyComponent(component);
                        }

                        node.destroyed = true;
                    }

                    go.transform.parentTransform?.children.Remove(go.transform);
                    lock (sync)
                    {
                        objects.RemoveAll(o => o.destroyed);
                    }

                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component component:
                    if (component is MonoBehaviour mono)
                    {
                        Disable(mono);
                    }

                    DestroyComponent(component);
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    Messages.Call(target, "OnDestroy");
                    target.destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviour.StopAllCoroutines();
                behaviour.CancelInvoke();
                if (behaviour.awoken)
                {
                    Messages.Call(behaviour, "OnDestroy");
                }
            }

            component.destroyed = true;
        }

        private static void CollectTree(Transform t, List<GameObject> tree)
        {
            tree.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                CollectTree(child, tree);
            }
        }

        internal static int BuildIndexOf(string sceneName)
        {
            return Array.IndexOf(BuildScenes, sceneName);
        }

        internal static AsyncOperation RequestLoad(int buildIndex, int frames)
        {
            if (buildIndex < 0 || buildIndex >= BuildScenes.Length)
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }

            var operation = new AsyncOperation();
            pendingLoads.Add((operation, buildIndex, frames));
            return operation;
        }

        private static void AdvanceSceneLoads()
        {
            if (pendingLoads.Count == 0)
            {
                return;
            }

            var (operation, buildIndex, framesLeft) = pendingLoads[0];
            framesLeft--;
            operation.progressValue = Mathf.Min(0.9f, 0.9f * (SceneLoadFrames - framesLeft) / SceneLoadFrames);
            if (framesLeft > 0)
            {
                pendingLoads[0] = (operation, buildIndex, framesLeft);
                return;
            }

            pendingLoads.RemoveAt(0);
            LoadNow(buildIndex);
            operation.Complete();
        }

        /// <summary>Replaces the scene: destroys what is not kept, makes the new one active, lets the host build it, raises sceneLoaded.</summary>
        private static void LoadNow(int buildIndex)
        {
            foreach (GameObject go in SceneObjects().ToList())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }

            ActiveSceneIndex = buildIndex;
            ActiveSceneHandle = ++sceneLoadCount;
            levelLoadTime = time;
            Scene scene = SceneManager.GetActiveScene();
            if (SceneSetups.TryGetValue(scene.name, out Action setup))
            {
                setup();
            }

            SceneManager.RaiseSceneLoaded(scene);
        }
    }
}
