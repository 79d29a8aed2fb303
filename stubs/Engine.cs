// Stand-in for the Unity player loop: the scene's objects, the frame (messages, Updates,
// coroutines, triggers, scene loads) and what the host calls to build scenes and deliver input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float Wake;
        }

        public static List<GameObject> Objects = new List<GameObject>();
        public static Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static int Scene;
        internal static int? PendingScene;
        static bool building;
        static List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Destroys every object of the scene and runs the builder of scene index.
        /// </summary>
        public static void Load(int index)
        {
            Objects.ToList().ForEach(Object.Destroy);
            Scene = index;
            building = true;
            Scenes[index]();
            building = false;
        }

        /// <summary>
        /// Takes a built object out of the scene as the prefab Resources.Load(path) gives.
        /// </summary>
        public static void Prefab(string path, GameObject prefab)
        {
            Objects.RemoveAll(prefab.Tree().Contains);
            Resources.Prefabs[path] = prefab;
        }

        public static void Press(KeyCode key)
        {
            Input.Keys.Add(key);
        }

        public static void Click(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.Clicked = true;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Wake();
            List<MonoBehaviour> scripts = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.comps).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour m in scripts.Where(m => m.enabled && !m.started))
            {
                m.started = true;
                m.Send("Start");
            }
            foreach (MonoBehaviour m in scripts.Where(m => m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy))
            {
                m.Send("Update");
            }
            foreach (Routine r in routines.ToList())
            {
                if (r.Owner.destroyed)
                {
                    routines.Remove(r);
                }
                else if (Time.time > r.Wake)
                {
                    Step(r);
                }
            }
            Triggers();
            if (PendingScene is int index)
            {
                PendingScene = null;
                Load(index);
            }
            Input.Keys.Clear();
            Input.Clicked = false;
        }

        // Awake (once) and OnEnable for each script whose object has become active in the
        // hierarchy; called at the start of a frame and at once on SetActive and Instantiate.
        internal static void Wake()
        {
            if (building)
            {
                return;
            }
            foreach (MonoBehaviour m in Objects.SelectMany(o => o.comps).OfType<MonoBehaviour>().ToList())
            {
                if (!m.gameObject.activeInHierarchy || m.destroyed)
                {
                    m.live = false;
                }
                else if (!m.live)
                {
                    m.live = true;
                    if (!m.awake)
                    {
                        m.awake = true;
                        m.Send("Awake");
                    }
                    m.Send("OnEnable");
                }
            }
        }

        // Runs a coroutine to its next yield: null waits a frame, WaitForSeconds until Time.time
        // has gone on by its seconds.
        internal static void Step(Routine r)
        {
            routines.Remove(r);
            try
            {
                if (r.Body.MoveNext())
                {
                    r.Wake = Time.time + ((r.Body.Current as WaitForSeconds)?.seconds ?? 0);
                    routines.Add(r);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        internal static List<Collider> Colliders()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.comps).OfType<Collider>().ToList();
        }

        // OnTriggerEnter on both objects of each pair, one a trigger, whose boxes begin to overlap; a
        // pair whose object has gone inactive may enter again.
        static void Triggers()
        {
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.Overlaps(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        a.gameObject.comps.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter", b));
                        b.gameObject.comps.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter", a));
                    }
                }
            }
            now.RemoveWhere(p => !p.Item1.gameObject.activeInHierarchy || !p.Item2.gameObject.activeInHierarchy);
            touching = now;
        }
    }
}
