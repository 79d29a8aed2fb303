// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only
// the members the game's scripts and the host call; Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Only a GameObject can be copied here, since other objects throw on the cast, unlike
        /// Unity, which instantiates any Object.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject copy = ((GameObject)original).Copy(null, original.name + "(Clone)");
            Engine.Wake();
            return copy;
        }

        /// <summary>
        /// Takes effect at once: the object and its subtree leave the scene and equal null straight
        /// away, unlike Unity, which destroys at the end of the frame; a component passed here
        /// throws on the cast, where Unity removes just that component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            foreach (GameObject o in gameObject.Tree())
            {
                o.destroyed = true;
                o.comps.ForEach(c => c.destroyed = true);
                Engine.Objects.Remove(o);
            }
            gameObject.transform.parent = null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.comps).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            comps.Add(transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool active => activeSelf;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake();
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // The new script gets Awake and OnEnable only at the next Wake (a SetActive, an
            // Instantiate or the next frame), unlike Unity, which calls them inside AddComponent
            // on an active object.
            T component = new T { gameObject = this };
            comps.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return comps.OfType<T>().FirstOrDefault();
        }

        internal IEnumerable<GameObject> Tree()
        {
            return transform.children.ToList().SelectMany(t => t.gameObject.Tree()).Prepend(this);
        }

        internal GameObject Copy(Transform parent, string name)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            copy.transform.position = transform.position;
            copy.transform.eulerAngles = transform.eulerAngles;
            copy.transform.localScale = transform.localScale;
            copy.transform.parent = parent;
            foreach (Component c in comps.Skip(1))
            {
                Component clone = (Component)c.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour m)
                {
                    m.awake = m.live = m.started = false;
                }
                copy.comps.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform, child.name);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, live, started;

        /// <summary>
        /// Returns nothing here, unlike Unity's Coroutine handle; as in Unity, the body runs at
        /// once up to its first yield.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(new Engine.Routine { Owner = this, Body = routine });
        }

        // Calls a message (Awake, Start, Update, ...) when the script has it; an exception is
        // printed and the frame goes on.
        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Vector3 pos;
        Vector3 euler;
        Transform parentTransform;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // World position; moving a transform moves its children by as much.
        public Vector3 position
        {
            get => pos;
            set
            {
                Vector3 delta = value - pos;
                pos = value;
                children.ForEach(c => c.position = c.position + delta);
            }
        }

        public Vector3 eulerAngles
        {
            get => euler;
            set => euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        const float Deg2Rad = MathF.PI / 180;
        float Pitch => euler.x * Deg2Rad;
        float Yaw => euler.y * Deg2Rad;
        /// <summary>
        /// These ignore the z angle, unlike Unity, where roll turns right and up; with z at 0 they
        /// agree.
        /// </summary>
        public Vector3 forward => new Vector3(MathF.Sin(Yaw) * MathF.Cos(Pitch), -MathF.Sin(Pitch), MathF.Cos(Yaw) * MathF.Cos(Pitch));
        public Vector3 right => new Vector3(MathF.Cos(Yaw), 0, -MathF.Sin(Yaw));
        public Vector3 up => new Vector3(MathF.Sin(Yaw) * MathF.Sin(Pitch), MathF.Cos(Pitch), MathF.Cos(Yaw) * MathF.Sin(Pitch));

        static float Wrap(float angle)
        {
            return (angle % 360 + 360) % 360;
        }

        public Transform Find(string name)
        {
            // Searches direct children by exact name only, unlike Unity, where a name with slashes
            // is a path through descendants.
            return children.FirstOrDefault(c => c.name == name);
        }

        public void Rotate(float x, float y, float z)
        {
            eulerAngles = euler + new Vector3(x, y, z);
        }

        public void Translate(float x, float y, float z)
        {
            position = pos + new Vector3(x, y, z);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public override string ToString() => FormattableString.Invariant($"({x:0.0#}, {y:0.0#}, {z:0.0#})");
    }

    public struct Color
    {
        public float a;
    }

    public static class Mathf
    {
        public static float PingPong(float t, float length)
        {
            return length - Math.Abs(t % (2 * length) - length);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public enum KeyCode { Escape, K, L, Keypad1, Keypad2, Keypad3 }

    public static class Input
    {
        internal static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        internal static bool Clicked;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return Keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Clicked;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera")).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c is not null);

        // Screen units are world units, the screen centre on the camera.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray { origin = transform.position + transform.right * pos.x + transform.up * pos.y, direction = transform.forward };
        }

        public Vector3 WorldToScreenPoint(Vector3 pos)
        {
            Vector3 offset = pos - transform.position;
            return new Vector3(Vector3.Dot(offset, transform.right), Vector3.Dot(offset, transform.up), Vector3.Dot(offset, transform.forward));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider c in Engine.Colliders().Where(c => (layerMask >> c.gameObject.layer & 1) == 1))
            {
                float distance = c.Hit(ray);
                if (distance >= 0 && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.transform = c.transform;
                }
            }
            return hitInfo.transform is not null;
        }
    }

    /// <summary>
    /// An axis-aligned box of the given size at its transform's position.
    /// </summary>
    public class Collider : Component
    {
        public Vector3 size;
        public bool isTrigger;

        internal bool Overlaps(Collider other)
        {
            Vector3 gap = transform.position - other.transform.position;
            return Enumerable.Range(0, 3).All(i => Math.Abs(gap[i]) <= (size[i] + other.size[i]) / 2);
        }

        // The distance along the ray to the box, or -1 when the ray misses it.
        internal float Hit(Ray ray)
        {
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float low = (transform.position[i] - size[i] / 2 - ray.origin[i]) / ray.direction[i];
                float high = (transform.position[i] + size[i] / 2 - ray.origin[i]) / ray.direction[i];
                if (float.IsNaN(low) || float.IsNaN(high))
                {
                    return -1;
                }
                near = Math.Max(near, Math.Min(low, high));
                far = Math.Min(far, Math.Max(low, high));
            }
            return near <= far ? near : -1;
        }
    }

    /// <summary>
    /// Saved as key=value lines in the file at Path, written on each SetInt.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string Path = "PlayerPrefs.txt";

        static Dictionary<string, int> Read()
        {
            return File.Exists(Path) ? File.ReadAllLines(Path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
        }

        public static int GetInt(string key)
        {
            return Read().GetValueOrDefault(key);
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(Path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            // A path with no prefab throws KeyNotFoundException here, unlike Unity, which returns
            // null.
            return Prefabs[path];
        }
    }

    public class Material : Object
    {
    }

    public class MeshRenderer : Component
    {
        Material[] shared = new Material[1];

        public Material[] materials
        {
            // Gives a new array holding the same Material objects, so names stay as set, unlike
            // Unity, which returns instanced copies named with " (Instance)".
            get => (Material[])shared.Clone();
            set => shared = value;
        }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class ParticleSystem : Component
    {
    }

    public struct JointMotor
    {
        public float targetVelocity;
    }

    public class HingeJoint : Component
    {
        public JointMotor motor;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// The speaker: each sound played is printed by its clip's name.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("Sound: " + clip.name);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            Debug.Log("Open URL: " + url);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.PendingScene = sceneBuildIndex;
        }
    }
}
