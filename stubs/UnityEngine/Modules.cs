// Stand-in for the Unity engine's modules: UI, scenes, tilemaps, events, the event system and timelines.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Only Single is declared here; Unity's LoadSceneMode also has Additive.
    /// </summary>
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        public static Scene GetActiveScene()
        {
            Host.MainThreadOnly("GetActiveScene");
            return new Scene { name = Host.activeScene };
        }

        // Carried out at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Host.MainThreadOnly("LoadScene");
            Host.RequestScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new AsyncOperation { scene = sceneName };
            Host.loads.Add(load);
            return load;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component
    {
        internal int tiles;
        public Color color = Color.white;
        public void ClearAllTiles() => tiles = 0;
    }

    public class TilemapRenderer : Renderer { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace UnityEngine.Playables
{
    public class PlayableAsset : Object { }

    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
        /// <summary>
        /// Play does nothing in this stub, unlike Unity, which starts playing the director's asset.
        /// </summary>
        public void Play() { }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public double start { get; set; }
    }

    public class TrackAsset
    {
        internal List<TimelineClip> clips;
        public IEnumerable<TimelineClip> GetClips() => clips;
    }

    // Output tracks, each with the clips the host gives it.
    public class TimelineAsset : Playables.PlayableAsset
    {
        internal readonly List<TrackAsset> tracks = new List<TrackAsset>();
        public int outputTrackCount => tracks.Count;
        public TrackAsset GetOutputTrack(int index) => tracks[index];
    }
}
