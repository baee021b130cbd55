// Stand-in for Unity's scene objects (GameObject, components, Transform hierarchy, behaviours,
// cameras, rigidbodies, colliders): only what the project's scripts and the example call. No
// rendering; the loop that drives them is in Engine.cs, the physics in Physics.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes in this stub. Unity's SetActive also calls OnEnable or OnDisable
        /// on the object's behaviours when their active state in the hierarchy changes.
        /// </summary>
        public void SetActive(bool value) => activeSelfValue = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.Attach(this);
            components.Add(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return null;
        }

        /// <summary>This object's components of type T, then its active descendants' depth first.</summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        void Collect<T>(List<T> found) where T : class
        {
            foreach (Component c in components)
                if (c is T t) found.Add(t);
            foreach (Transform child in transform.children)
                if (child.gameObject.activeSelf) child.gameObject.Collect(found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            name = owner.name;
        }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        /// <summary>Unity's SetParent: the world position, rotation and scale stay unless told otherwise.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position, scale = lossyScale;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
            localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set => localPosition = parent == null ? value : Divide(Quaternion.Inverse(parent.rotation) * (value - parent.position), parent.lossyScale);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;

        /// <summary>Turns by Euler angles in degrees about the object's own axes.</summary>
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub. In Unity, setting enabled on a MonoBehaviour calls its
        /// OnEnable or OnDisable, and a disabled Camera stops rendering.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the loop resumes it later.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Resume()
        {
            if (!Engine.Invoke(owner, "coroutine", () => done = !routine.MoveNext())) done = true;
            // WaitForSeconds counts game time; anything else waits for the next step.
            if (!done) resumeAt = Engine.time + (routine.Current is WaitForSeconds wait ? wait.seconds - 1e-6 : 1e-6);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Camera : Behaviour { }

    public sealed class Display
    {
        public static Display[] displays = { new Display() };
        /// <summary>
        /// Empty in this stub, unlike Unity, where Activate turns on output to an extra display.
        /// </summary>
        public void Activate() { }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Plain fields in this stub. In Unity, setting lockState and visible locks and hides the
        /// system cursor.
        /// </summary>
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>Only a type for the scripts' `using static`; nothing of it is used.</summary>
    public class GraphicsBuffer { }
}

// Nothing of these namespaces is used; each holds one hidden type so that the scripts' usings resolve.
namespace UnityEngine.EventSystems { internal static class Namespace { } }
namespace UnityEngine.UIElements { internal static class Namespace { } }
