// A plain stand-in for the Unity engine: the scene and its frame, time, input, saved prefs, level
// loads, coroutines and gizmos. The host registers a builder for each scene and plays frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        /// <summary>The builder of each scene, by name; a builder makes the scene's objects.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static string Scene { get; private set; }

        internal static readonly List<GameObject> s_destroyed = new List<GameObject>();
        internal static string s_levelToLoad;
        private static readonly List<(Behaviour owner, IEnumerator routine, float resume)> s_coroutines =
            new List<(Behaviour, IEnumerator, float)>();

        /// <summary>Drops every object of the scene, builds the named one and starts its scripts.</summary>
        public static void Load(string name) {
            Objects.Clear();
            s_destroyed.Clear();
            s_coroutines.Clear();
            Physics.s_touching.Clear();
            Scene = name;
            Scenes[name]();
            Gizmos.Drawn.Clear();
            StartNew();
        }

        /// <summary>Takes the object and its children out of the scene, to be instantiated later.</summary>
        public static void MakePrefab(GameObject prefab) {
            Objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children)
                MakePrefab(child.gameObject);
        }

        /// <summary>One frame of Time.deltaTime.</summary>
        public static void Step() {
            Time.time += Time.deltaTime;
            StartNew();
            SendAll("FixedUpdate");
            Physics.Step();
            SendAll("Update");
            foreach (var c in s_coroutines.ToList()) {
                if (!Objects.Contains(c.owner.gameObject) || !c.owner.gameObject.activeInHierarchy) {
                    s_coroutines.Remove(c);
                } else if (Time.time + Time.deltaTime / 2f >= c.resume) {
                    s_coroutines.Remove(c);
                    StartCoroutine(c.owner, c.routine);
                }
            }
            Gizmos.Drawn.Clear();
            SendAll("OnDrawGizmos");
            Input.s_heldLastFrame = new HashSet<string>(Input.Held);
            foreach (GameObject o in s_destroyed.ToList())
                Drop(o);
            s_destroyed.Clear();
            if (s_levelToLoad != null) {
                string name = s_levelToLoad;
                s_levelToLoad = null;
                Load(name);
            }
        }

        /// <summary>Components of active objects in the scene; behaviours only when enabled.</summary>
        internal static List<T> Live<T>() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).OfType<T>()
                .Where(c => !(c is Behaviour b) || b.enabled).ToList();

        /// <summary>Calls the message on each enabled script of the object that has it.</summary>
        internal static void Send(GameObject o, string message, object argument) {
            foreach (MonoBehaviour b in o.m_components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                Send(b, message, argument);
        }

        internal static void StartCoroutine(Behaviour owner, IEnumerator routine) {
            if (routine.MoveNext()) {
                float wait = routine.Current is WaitForSeconds w ? w.m_seconds : Time.deltaTime;
                s_coroutines.Add((owner, routine, Time.time + wait));
            }
        }

        /// <summary>Start of each script that became live, before its first Update.</summary>
        private static void StartNew() {
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.m_started)) {
                b.m_started = true;
                Send(b, "Start");
            }
        }

        private static void SendAll(string message) {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                Send(b, message);
        }

        /// <summary>Calls the script's method of that name, if it has one, and returns what it returns.</summary>
        internal static object Send(MonoBehaviour b, string message, params object[] arguments) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, arguments);

        private static void Drop(GameObject o) {
            o.transform.SetParent(null);
            Objects.Remove(o);
            foreach (Transform child in o.transform.children.ToList())
                Drop(child.gameObject);
        }
    }

    public static class Time {
        /// <summary>One frame is one fixed step.</summary>
        public static float deltaTime => 0.02f;
        /// <summary>Seconds since the start.</summary>
        public static float time { get; internal set; }
    }

    /// <summary>The host says which buttons are held and each axis's value.</summary>
    public static class Input {
        public static readonly HashSet<string> Held = new HashSet<string>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static HashSet<string> s_heldLastFrame = new HashSet<string>();

        public static bool GetButton(string buttonName) => Held.Contains(buttonName);
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>A button is held that was not held the frame before.</summary>
        public static bool anyKeyDown => Held.Any(b => !s_heldLastFrame.Contains(b));
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs {
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { s_values[key] = value; }
        public static int GetInt(string key) => s_values.TryGetValue(key, out object v) ? (int)v : 0;
        public static void SetString(string key, string value) { s_values[key] = value; }
        public static string GetString(string key) => s_values.TryGetValue(key, out object v) ? (string)v : "";
    }

    public static class Application {
        /// <summary>Loads the scene at the end of this frame.</summary>
        public static void LoadLevel(string name) { Engine.s_levelToLoad = name; }
    }

    public class WaitForSeconds {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>Keeps the spheres drawn in the frame, as the editor's scene view would show them.</summary>
    public static class Gizmos {
        public static readonly List<Vector3> Drawn = new List<Vector3>();
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius) { Drawn.Add(center); }
    }
}
