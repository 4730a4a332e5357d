// Stand-in for the Unity engine's object model: Object, GameObject, Component, MonoBehaviour,
// Transform and RectTransform, coroutines and their yield instructions. The frame loop itself is
// in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Destroys now, or after delay seconds of game time.</summary>
        public static void Destroy(Object obj, float delay = 0f)
        {
            if (obj is null) return;
            // With no delay the object is destroyed at once, unlike Unity, which destroys it at
            // the end of the current frame, so here it already compares equal to null on the next
            // line.
            if (delay > 0) Engine.After(delay, () => Destroy(obj));
            else if (!obj.destroyed) obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }
        /// <summary>
        /// Does nothing, so Engine.Reset destroys these objects too, unlike Unity, which keeps them
        /// across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unlike Unity, which copies any object with its current state, only objects from a
            // view file can be cloned here, the copy is rebuilt from that file, and
            // worldPositionStays is ignored.
            if (source?.prefab == null) throw new NotSupportedException("Only views loaded from Assets/Resources can be instantiated");
            GameObject copy = ViewBuilder.Build(source.prefab, parent);
            if (original is GameObject) return (T)(Object)copy;
            return (T)(Object)copy.GetComponent(original.GetType());
        }
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal View prefab;
        private bool active = true;
        public string tag = "Untagged";
        public int layer;
        public RectTransform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy) Engine.ActivationChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (!ViewBuilder.Building) Engine.Added(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                list.AddRange(g.GetComponents<T>());
                foreach (var t in g.transform.children.ToArray()) Walk(t.gameObject);
            }
            Walk(this);
            return list.ToArray();
        }

        internal override void DestroyNow()
        {
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToArray()) { Engine.Removed(c, wasActive); c.destroyed = true; }
            transform.SetParent(null, false);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public RectTransform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal override void DestroyNow()
        {
            if (this is Transform) return;
            Engine.Removed(this, gameObject.activeInHierarchy);
            gameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal void Call(string method)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m != null) Engine.Guard(() => m.Invoke(this, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            // The parent's rotation is not applied, unlike Unity, so the world position is right
            // only while the parents are unrotated.
            get => parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition);
            set => localPosition = parentT == null ? value : Divide(value - parentT.position, parentT.lossyScale, localPosition);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            // Setting rotation stores the value as the local rotation as it is, unlike Unity,
            // which first removes the parent's rotation.
            set => localRotation = value;
        }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        static Vector3 Divide(Vector3 v, Vector3 s, Vector3 keep) =>
            new Vector3(s.x == 0 ? keep.x : v.x / s.x, s.y == 0 ? keep.y : v.y / s.y, s.z == 0 ? keep.z : v.z / s.z);

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                localScale = newParent == null ? scale : Divide(scale, newParent.lossyScale, localScale);
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !wasActive);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public void SetAsFirstSibling() { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Insert(0, this); }
        public void SetAsLastSibling() { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Add(this); }
        public void SetSiblingIndex(int index) { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Insert(index, this); }
        public bool IsChildOf(Transform other) { for (var t = this; t != null; t = t.parentT) if (t == other) return true; return false; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The same as localPosition here, unlike Unity, where it is measured from the anchors with
        /// the pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
    public class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Work that finishes on a later frame than the one that started it.</summary>
    public abstract class AsyncOperation : YieldInstruction
    {
        internal int startFrame = Time.frameCount;
        public bool isDone { get; protected set; }
        protected AsyncOperation() { Engine.operations.Add(this); }
        /// <summary>Called once a frame from the frame after the start; true when finished.</summary>
        internal protected abstract bool Advance();
        internal protected virtual void Finish() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        object waitingOn;
        float resumeAt;
        int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        bool Ready()
        {
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= resumeAt;
                case AsyncOperation op: return op.isDone;
                // WaitForEndOfFrame and any other yielded value resume on a later frame here,
                // unlike Unity, where WaitForEndOfFrame resumes at the end of the same frame.
                default: return Time.frameCount > yieldFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield, if what it waits on is ready.</summary>
        internal void Step()
        {
            if (done) return;
            if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if ((waitingOn != null || yieldFrame > 0) && !Ready()) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch { done = true; throw; }
            if (!more) { done = true; return; }
            waitingOn = routine.Current;
            yieldFrame = Time.frameCount;
            if (waitingOn is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            if (waitingOn is WaitForSecondsRealtime r) resumeAt = Time.realtimeSinceStartup + r.seconds;
        }
    }
}
