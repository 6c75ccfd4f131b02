// Stand-in for the Unity engine (not Unity): game objects, components, coroutines and the frame
// loop that the host drives, just enough to run the game scripts outside the editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// An active clone of the template: each component copied with its field values, references
        /// to the template's own parts pointed at the clone's, then Awake and OnEnable run.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject(original.name + "(Clone)", false);
            clone.components.Clear();
            // Only this object's components are copied; the template's children are not cloned,
            // unlike Unity, which copies the whole hierarchy.
            foreach (Component part in original.components)
            {
                // MemberwiseClone copies every field, private ones too, and shares any list or
                // array with the template; Unity copies only serialized fields, into new arrays.
                Component copy = part.CloneFor(clone);
                clone.components.Add(copy);
                if (copy is Transform)
                {
                    clone.transform = (Transform)copy;
                }
            }
            foreach (Component copy in clone.components)
            {
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(copy);
                        if (value == original)
                        {
                            field.SetValue(copy, clone);
                        }
                        else if (value is Component && ((Component)value).gameObject == original && field.Name != "gameObject")
                        {
                            field.SetValue(copy, clone.components[original.components.IndexOf((Component)value)]);
                        }
                    }
                }
            }
            clone.transform.parent = null;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The clone is always activated, even from an inactive template, whereas Unity keeps
            // the template's active state.
            clone.SetActive(true);
            return clone;
        }

        /// <summary>
        /// The components of type T on active objects of the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject item in GameObject.scene)
            {
                if (item.activeInHierarchy)
                {
                    found.AddRange(item.components.OfType<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; private set; }

        public GameObject(string name = "GameObject") : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            scene.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component part in components)
            {
                if (part is T)
                {
                    return part as T;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T part = new T();
            part.gameObject = this;
            components.Add(part);
            if (activeInHierarchy && part is MonoBehaviour)
            {
                ((MonoBehaviour)(object)part).Wake();
            }
            return part;
        }

        /// <summary>
        /// Calls the named method on each script of the object that has one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            // A message that no script has passes silently; Unity's SendMessage by default logs an
            // error.
            foreach (Component part in components.ToArray())
            {
                if (part is MonoBehaviour)
                {
                    ((MonoBehaviour)part).Send(methodName);
                }
            }
        }

        /// <summary>
        /// Activation runs Awake the first time and OnEnable each time on the scripts of the object
        /// and of each child that thereby becomes active in the hierarchy; deactivation stops their
        /// coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                HierarchyChanged(value);
            }
        }

        private void HierarchyChanged(bool value)
        {
            foreach (Component part in components.ToArray())
            {
                MonoBehaviour behaviour = part as MonoBehaviour;
                if (behaviour == null)
                {
                    continue;
                }
                if (value && activeInHierarchy)
                {
                    behaviour.Wake();
                }
                else if (!value)
                {
                    // Deactivation sends no OnDisable here, unlike Unity; it only stops
                    // coroutines.
                    behaviour.StopCoroutines();
                }
            }
            foreach (GameObject child in scene.ToArray())
            {
                if (child.transform.parent == transform && child.activeSelf && activeInHierarchy == value)
                {
                    child.HierarchyChanged(value);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing it sends no OnEnable or OnDisable here, as Unity would.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int startFrame;
        internal bool stopped;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        private bool awoken;
        internal bool started;
        private List<Coroutine> coroutines = new List<Coroutine>();

        internal override Component CloneFor(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.CloneFor(owner);
            copy.awoken = false;
            copy.started = false;
            copy.coroutines = new List<Coroutine>();
            return copy;
        }

        /// <summary>
        /// Calls the script's own message method (Awake, Start, Update...), private or not, as the
        /// engine does.
        /// </summary>
        internal void Send(string message)
        {
            string key = GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method != null)
            {
                // An exception comes out unwrapped and ends the rest of the frame, where Unity
                // logs it and goes on to the next script.
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && gameObject.activeInHierarchy)
            {
                Send("OnEnable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.routine = routine;
            coroutine.startFrame = Time.frameCount;
            // Starts even on an inactive object, where Unity refuses with an error; its later
            // steps only run once the object is active in the hierarchy.
            if (routine.MoveNext())
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal void StopCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
            {
                coroutine.stopped = true;
            }
            coroutines.Clear();
        }

        /// <summary>
        /// Resumes each coroutine whose wait is over; one started this frame waits for the next.
        /// </summary>
        internal void StepCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.stopped || coroutine.startFrame == Time.frameCount)
                {
                    continue;
                }
                // A yielded Coroutine or IEnumerator is treated like null and resumes on the next
                // frame; Unity waits for that inner routine to finish.
                YieldInstruction wait = coroutine.routine.Current as YieldInstruction;
                if (wait != null && wait.KeepWaiting())
                {
                    continue;
                }
                if (!coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }
    }

    public abstract class YieldInstruction
    {
        internal abstract bool KeepWaiting();
    }

    /// <summary>
    /// Waits in scaled time, so a time scale of zero holds it.
    /// </summary>
    public class WaitForSeconds : YieldInstruction
    {
        private float left;

        public WaitForSeconds(float seconds)
        {
            left = seconds;
        }

        internal override bool KeepWaiting()
        {
            left -= Time.deltaTime;
            return left > 0.0001f;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float seconds)
        {
            until = Time.realtimeSinceStartup + seconds;
        }

        internal override bool KeepWaiting()
        {
            return Time.realtimeSinceStartup < until - 0.0001f;
        }
    }

    /// <summary>
    /// The host's side of the engine: it advances the clock and runs one frame of the scene, or
    /// clears the scene for the next one.
    /// </summary>
    public static class EngineHost
    {
        public static void RunFrame(float frameSeconds)
        {
            Time.Advance(frameSeconds);
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject item in GameObject.scene.ToArray())
            {
                if (item.activeInHierarchy)
                {
                    foreach (Component part in item.components.ToArray())
                    {
                        if (part is MonoBehaviour)
                        {
                            live.Add((MonoBehaviour)part);
                        }
                    }
                }
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (behaviour.isActiveAndEnabled)
                {
                    behaviour.Send("Update");
                }
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.StepCoroutines();
                }
            }
        }

        public static void Run(float seconds, int framesPerSecond = 60)
        {
            for (int frame = 0; frame < seconds * framesPerSecond; frame++)
            {
                RunFrame(1f / framesPerSecond);
            }
        }

        public static void ClearScene()
        {
            GameObject.scene.Clear();
            Time.timeScale = 1f;
        }
    }
}
