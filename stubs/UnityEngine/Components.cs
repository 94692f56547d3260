// Stand-in for the Unity engine: plain 2D physics (boxes, rays, contacts) and the components that
// keep what they are given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

        public static int NameToLayer(string layerName)
        {
            lock (layers)
            {
                if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = 8 + layers.Count - 1;
                return layer;
            }
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add((layer1, layer2));
                ignored.Add((layer2, layer1));
            }
            else
            {
                ignored.Remove((layer1, layer2));
                ignored.Remove((layer2, layer1));
            }
        }

        static IEnumerable<Collider2D> Colliders() =>
            Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToArray();

        // The nearest collider on the mask's layers that the segment meets; one holding the origin is hit at 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float length = MathF.Sqrt(Vector2.SqrMagnitude(direction));
            var dir = length > 0 ? direction * (1 / length) : Vector2.zero;
            var best = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (var collider in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                collider.Bounds(out var min, out var max);
                float enter = 0, exit = distance;
                if (!Slab(origin.x, dir.x, min.x, max.x, ref enter, ref exit) || !Slab(origin.y, dir.y, min.y, max.y, ref enter, ref exit) || enter >= nearest) continue;
                nearest = enter;
                best = new RaycastHit2D { collider = collider, point = origin + dir * enter };
            }
            return best;
        }

        static bool Slab(float origin, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (dir == 0) return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        // After each fixed step: trigger enter/exit and collision enter where one side has a body.
        internal static void Contacts()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || a.Body() == null && b.Body() == null || a.Body() == b.Body()) continue;
                    if (ignored.Contains((a.gameObject.layer, b.gameObject.layer)) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToArray())
                if ((a.isTrigger || b.isTrigger) && a && b)
                {
                    a.gameObject.SendMessage("OnTriggerExit2D", b);
                    b.gameObject.SendMessage("OnTriggerExit2D", a);
                }
            contacts.Clear();
            contacts.UnionWith(now);
        }
    }

    // An axis-aligned box around the transform's position plus offset.
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        protected abstract Vector2 Size { get; }

        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            Vector2 center = (Vector2)transform.position + offset;
            min = center - Size * 0.5f;
            max = center + Size * 0.5f;
        }

        internal bool Overlaps(Collider2D other)
        {
            Bounds(out var min, out var max);
            other.Bounds(out var otherMin, out var otherMax);
            return min.x < otherMax.x && otherMin.x < max.x && min.y < otherMax.y && otherMin.y < max.y;
        }

        internal Rigidbody2D Body()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
            return null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        protected override Vector2 Size => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector2 Size => new Vector2(radius * 2, radius * 2);
    }

    // No gravity and no collision response: bodies move only as the scripts move them.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public void AddForce(Vector2 force) => velocity += force * (Time.fixedDeltaTime / mass);
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9;
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>() is Camera camera && camera.enabled ? camera : null;
    }

    public class Renderer : Component
    {
        Material instance;
        internal MaterialPropertyBlock block;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material => instance ??= new Material();
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = new MaterialPropertyBlock { values = new Dictionary<int, float>(properties.values) };
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Material
    {
        public Color color = Color.white;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, float> values = new Dictionary<int, float>();
        public void SetFloat(int nameID, float value) => values[nameID] = value;
    }

    public static class Shader
    {
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Sprite : Object { }

    public class Animator : Behaviour
    {
        internal string state;
        public void Play(string stateName) => state = stateName;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        internal readonly List<AudioClip> clips = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip) => clips.Add(clip);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}
