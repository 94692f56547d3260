// Stand-in for the Unity engine: the host's part that Unity keeps to itself (frames, scenes, input,
// the app's life, and reading back what the game showed or played).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.SimpleAndroidNotifications;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static Thread mainThread;
        internal static bool filling;
        internal static int frame;
        internal static float realtime, fixedTime;
        static string pendingScene;
        internal static string activeScene = "";

        /// <summary>Every address Application.OpenURL opened, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>Every gizmo line drawn: from, to and colour.</summary>
        public static readonly List<(Vector3 from, Vector3 to, Color color)> GizmoLines = new List<(Vector3, Vector3, Color)>();
        public static bool DebugBuild = true;

        /// <summary>A new app: everything destroyed, preferences and services cleared, then the first scene loaded.</summary>
        public static void Start(string scene)
        {
            mainThread = Thread.CurrentThread;
            posted.Clear();
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            coroutines.Clear();
            loads.Clear();
            keys.Clear();
            OpenedUrls.Clear();
            GizmoLines.Clear();
            Physics2D.ignored.Clear();
            Physics2D.contacts.Clear();
            PlayerPrefs.DeleteAll();
            pendingScene = null;
            frame = 0;
            realtime = fixedTime = 0;
            Time.time = 0;
            Time.timeScale = 1;
            AudioListener.volume = 1;
            DebugBuild = true;
            MyAdvertisement.instance = new MyAdvertisement();
            InAppPurchase.instance = new InAppPurchase();
            NotificationManager.Scheduled.Clear();
            NotificationManager.Displayed.Clear();
            Load(scene);
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt = 1f / 60)
        {
            frame++;
            realtime += dt;
            Time.unscaledDeltaTime = dt;
            float scaled = dt * Time.timeScale;
            Broadcast("Start");
            fixedTime += scaled;
            // A long frame runs every fixed step that fits, with no cap like Unity's
            // Time.maximumDeltaTime, which limits how much time one frame may hand to FixedUpdate.
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Contacts();
            }
            Time.deltaTime = scaled;
            Time.time += scaled;
            Broadcast("Start");
            Broadcast("Update");
            while (posted.TryDequeue(out var action)) action();
            foreach (var invoke in invokes.Where(i => i.due <= Time.time).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.owner) invoke.owner.Call(invoke.method);
            }
            foreach (var routine in coroutines.ToArray())
                if (routine.frame < frame && routine.Ready()) Advance(routine);
            keys.Clear();
            EndOfFrame();
        }

        /// <summary>Runs frames for the given seconds.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += 1f / 60) Step();
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; a worker thread gets its turn.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 30)
        {
            for (float t = 0; t < seconds && !condition(); t += 1f / 60)
            {
                Step();
                Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Presses a key for the next frame (Input.GetKeyDown).</summary>
        public static void PressKey(KeyCode key) => keys.Add(key);

        public static void Pause(bool pause) => SendAll("OnApplicationPause", pause);

        public static void Quit() => SendAll("OnApplicationQuit");

        public static void Click(GameObject target) => target.SendMessage("OnMouseDown");

        /// <summary>Keeps an object outside every scene: never updated nor found, only copied by Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        public static string LastPlayed(Animator animator) => animator.state;
        public static List<AudioClip> Played(AudioSource source) => source.clips;
        public static float FillPhase(Renderer renderer) => renderer.block?.values.Values.FirstOrDefault() ?? 0;
        public static int TileCount(Tilemaps.Tilemap tilemap) => tilemap.tiles;
        public static void SetTiles(Tilemaps.Tilemap tilemap, int count) => tilemap.tiles = count;

        public static void AddTrack(Timeline.TimelineAsset timeline, params double[] clipStarts) =>
            timeline.tracks.Add(new Timeline.TrackAsset { clips = clipStarts.Select(s => new Timeline.TimelineClip { start = s }).ToList() });

        // Unity's rule for most of its calls: another thread is refused.
        internal static void MainThreadOnly(string call)
        {
            if (mainThread != null && Thread.CurrentThread != mainThread)
                throw new UnityException(call + " can only be called from the main thread.");
        }

        internal static void RequestScene(string name) => pendingScene = name;

        static void SendAll(string message, object value = null)
        {
            foreach (var behaviour in Behaviours().Where(b => b.running)) behaviour.Call(message, value);
        }

        internal static GameObject Root(GameObject go) => go.transform.parent == null ? go : Root(go.transform.parent.gameObject);

        internal static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToArray().SelectMany(c => Hierarchy(c.gameObject)));

        internal static IEnumerable<GameObject> Live() => objects.ToArray().Where(g => !g.destroyed && !Root(g).prefab);

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        static void Broadcast(string message)
        {
            foreach (var behaviour in Behaviours())
            {
                if (!behaviour.running || behaviour.destroyed) continue;
                if (message == "Start")
                {
                    if (behaviour.started) continue;
                    behaviour.started = true;
                }
                else if (!behaviour.started || !behaviour.Has(message)) continue;
                behaviour.Call(message);
            }
        }

        internal static void Activation(GameObject go, bool on)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (on) behaviour.Wake();
                else
                {
                    behaviour.Disable();
                    StopCoroutines(behaviour);
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.active) Activation(child.gameObject, on);
        }

        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag, layer = source.layer, active = source.active };
            copy.transform.local = source.transform.local;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                if (clone is Behaviour behaviour) behaviour.enabled = ((Behaviour)component).enabled;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = Clone(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var routine in coroutines.Where(c => c.owner == (object)owner).ToArray()) routine.End();
        }

        static void Advance(Coroutine routine)
        {
            routine.frame = frame;
            try
            {
                if (routine.routine.MoveNext()) routine.Wait(routine.routine.Current);
                else routine.End();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                routine.End();
            }
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var target = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (target is GameObject go) DestroyNow(go);
                else if (target is Component component && !component.destroyed)
                {
                    (component as MonoBehaviour)?.Disable();
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
            foreach (var load in loads.ToArray())
            {
                load.progress = 0.9f;
                if (!load.allowSceneActivation) continue;
                loads.Remove(load);
                RequestScene(load.scene);
                load.progress = 1;
                load.done = true;
            }
            string next = pendingScene;
            pendingScene = null;
            if (next != null) Load(next);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Disable();
                if (behaviour.awoken) behaviour.Call("OnDestroy");
                behaviour.destroyed = true;
                StopCoroutines(behaviour);
                invokes.RemoveAll(i => i.owner == (object)behaviour);
            }
            foreach (var component in go.components) component.destroyed = true;
            go.destroyed = true;
            go.transform.parentTransform?.children.Remove(go.transform);
            objects.Remove(go);
        }

        // Unity's scene change: what is not kept goes, then the host fills the new scene and its
        // objects wake: Awake of all, then OnEnable.
        static void Load(string name)
        {
            foreach (var go in objects.Where(g => !Root(g).kept && g.transform.parent == null).ToArray()) DestroyNow(go);
            activeScene = name;
            filling = true;
            try
            {
                // sceneLoaded is raised here before the new scene's Awake and OnEnable, which run
                // below; Unity raises it after them and before Start.
                SceneManager.Loaded(new Scene { name = name });
            }
            finally
            {
                filling = false;
            }
            var waking = Behaviours().Where(b => !b.awoken).ToArray();
            foreach (var behaviour in waking)
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            foreach (var behaviour in waking) behaviour.Wake();
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float due;
        internal int frame;
        internal bool done;

        internal void Wait(object instruction)
        {
            waitFor = instruction;
            if (instruction is WaitForSeconds seconds) due = Time.time + seconds.seconds;
            if (instruction is WaitForSecondsRealtime realtime) due = Host.realtime + realtime.seconds;
        }

        internal bool Ready() => waitFor switch
        {
            WaitForSeconds _ => Time.time >= due - 1e-4f,
            WaitForSecondsRealtime _ => Host.realtime >= due - 1e-4f,
            Coroutine other => other.done,
            AsyncOperation load => load.done,
            WWW www => www.isDone,
            _ => true,
        };

        internal void End()
        {
            done = true;
            Host.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        internal bool done;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
