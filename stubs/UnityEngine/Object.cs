// A plain stand-in for the Unity engine: objects, game objects, components, behaviours and
// transforms. A new GameObject is live in the scene at once; prefabs are kept out by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        public string name;

        /// <summary>A copy of a game object, its components and children, live in the scene at once.</summary>
        public static T Instantiate<T>(T original) where T : Object =>
            (T)(Object)((GameObject)(Object)original).Copy(null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            GameObject copy = ((GameObject)(Object)original).Copy(null);
            copy.Move(position - copy.transform.position);
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        /// <summary>Done at the end of the frame, with the object's children.</summary>
        public static void Destroy(Object obj) { Engine.s_destroyed.Add((GameObject)obj); }

        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> m_components = new List<Component>();

        /// <summary>With typeof(RectTransform) among the components, the object is a UI object.</summary>
        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                Attach((Component)Activator.CreateInstance(type));
            Engine.Objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        /// <summary>The first active object in the scene with the tag, children included, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        private Component Attach(Component component) {
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent) {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.m_components = m_components.Select(c => c.Copy(copy)).ToList();
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = null;
            copy.transform.SetParent(parent);
            Engine.Objects.Add(copy);
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Move(Vector3 offset) {
            transform.position += offset;
            foreach (Transform child in transform.children)
                child.gameObject.Move(offset);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal virtual Component Copy(GameObject owner) {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_started;

        /// <summary>Runs the named method of this script to its first yield, then on from frame to frame.</summary>
        public void StartCoroutine(string methodName) {
            Engine.StartCoroutine(this, (System.Collections.IEnumerator)Engine.Send(this, methodName));
        }

        internal override Component Copy(GameObject owner) {
            MonoBehaviour copy = (MonoBehaviour)base.Copy(owner);
            copy.m_started = false;
            return copy;
        }
    }

    /// <summary>World position and rotation; there is no parent math, so localPosition is the position.</summary>
    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent { get; internal set; }
        /// <summary>In sibling order: the last is drawn on top.</summary>
        public List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => position; set => position = value; }
        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent, bool worldPositionStays = true) {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        public void SetAsLastSibling() { SetParent(parent); }

        public void Rotate(float xAngle, float yAngle, float zAngle) { rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle); }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
    }

    /// <summary>The transform of a UI object.</summary>
    public class RectTransform : Transform {
    }
}
