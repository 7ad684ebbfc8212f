// A plain stand-in for the Unity engine: objects, game objects and components, with a real
// parent/child hierarchy and the messages Unity sends to behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;
        private readonly int instanceId = ++nextInstanceId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        // A destroyed object compares equal to null and is false, as in Unity.
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>
        /// Copies a game object with its local placement, tag, active state and a copy of each
        /// component's fields. The copy has no parent.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject;
            // Only game objects can be copied in this stub; Unity's Instantiate also accepts a
            // component, cloning its whole game object and returning the matching component of the
            // copy.
            if (source == null)
                throw new NotSupportedException("The stand-in instantiates game objects only.");
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            // Children are not copied and field values are copied shallowly, so a reference to the
            // source's own components still points at the source; Unity clones the whole hierarchy
            // and redirects such references to the copy.
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = copy.AddComponent(component.GetType());
                for (Type type = component.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(clone, field.GetValue(component));
                }
            }
            // The copy's Awake waits for the next RunFrame in this stub, unlike Unity, which calls
            // Awake on an active clone during Instantiate.
            copy.SetActive(source.activeSelf);
            return copy as T;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
                    DestroyImmediate(gameObject.transform.GetChild(i).gameObject);
                gameObject.transform.SetParent(null);
                foreach (Component component in gameObject.components)
                    component.destroyed = true;
                Engine.objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// The stand-in runs one scene and never unloads it, so every object already survives;
        /// only clearing the world (a restart) removes it.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes in this stub. Unity calls OnEnable or OnDisable at once, and
            // calls Awake at once on first activation. Here Awake waits for the next frame, and
            // RunFrame never sends OnEnable or OnDisable.
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Awake runs on the next frame in this stub, whereas Unity calls it during
            // AddComponent when the object is active.
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Calls the named method on every behaviour of this object; an exception is logged and
        /// ends that call only.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A message that no behaviour handles is silently ignored in this stub, while Unity by
            // default logs an error that it has no receiver.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Message(methodName);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag just finds nothing in this stub; Unity throws for a tag that is not
            // defined in its tag manager.
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken;

        /// <summary>
        /// A plain flag in this stub; Unity calls OnEnable or OnDisable when it changes.
        /// </summary>
        public bool enabled { get; set; } = true;

        /// <summary>What the behaviour does when its object first runs a frame while active.</summary>
        internal virtual void RunAwake()
        {
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal int resumeFrame;
        internal double resumeTime;
        internal bool realtime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        /// <summary>
        /// Runs the routine to its next yield. A yielded IEnumerator runs to its end before the
        /// routine goes on; an exception is logged and ends this coroutine only.
        /// </summary>
        internal void Step()
        {
            try
            {
                while (routines.Count > 0)
                {
                    IEnumerator routine = routines.Peek();
                    if (!routine.MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                    object current = routine.Current;
                    if (current is IEnumerator nested)
                    {
                        routines.Push(nested);
                        continue;
                    }
                    // Any yielded value other than WaitForSeconds and WaitForSecondsRealtime,
                    // including WaitForEndOfFrame and a Coroutine, resumes on the next frame.
                    // Unity resumes WaitForEndOfFrame at the end of the same frame and waits for a
                    // yielded Coroutine to finish.
                    resumeFrame = Engine.frameCount + 1;
                    resumeTime = 0;
                    if (current is WaitForSeconds wait)
                    {
                        resumeTime = Time.gameTime + wait.seconds;
                        realtime = false;
                    }
                    else if (current is WaitForSecondsRealtime realtimeWait)
                    {
                        resumeTime = Time.unscaledGameTime + realtimeWait.seconds;
                        realtime = true;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
        }

        internal bool Ready()
        {
            double now = realtime ? Time.unscaledGameTime : Time.gameTime;
            return Engine.frameCount >= resumeFrame && now >= resumeTime - 1e-4;
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        internal override void RunAwake()
        {
            Message("Awake");
        }

        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, methodName)] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls a message method such as Awake or Update if this behaviour has one; an exception
        /// is logged and ends that call only.
        /// </summary>
        internal object Message(string methodName)
        {
            MethodInfo method = FindMethod(GetType(), methodName);
            try
            {
                return method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Message(methodName));
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.gameTime + time));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Keeps the world position and rotation, as Unity's SetParent does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }
    }
}
