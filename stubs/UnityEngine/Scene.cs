// Stand-in for the Unity engine's scene: GameObjects and their components, Instantiate and Destroy,
// and the frame loop that the host drives. It is not the engine: nothing is drawn, and a transform
// holds its values as they are set, with no world/local maths.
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
        /// Copies the original with copies of its components and children. A field that points at a
        /// part of the original points at the same part of the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<object, object>();
            GameObject copy = Copy(original, parent, copies);
            foreach (KeyValuePair<object, object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (System.Type type = pair.Key.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value != null && copies.TryGetValue(value, out object own) ? own : value);
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copies[original] = copy;
            foreach (Component component in original.components)
            {
                copies[component] = component is Transform ? copy.transform
                    : copy.Add((Component)System.Activator.CreateInstance(component.GetType(), true));
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        /// <summary>
        /// As in Unity, the object goes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyed.Add(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// Calls the method of that name, public or private, on each component that has it, with the
        /// value where the method takes one.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component component in components.ToList())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null)
                {
                    method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
                    received = true;
                }
            }
            if (!received)
            {
                Debug.Log("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 angles;

        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            angles = angles + eulers;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    /// <summary>
    /// The host's side of the stand-in: the scenes it can build, and the frames it runs.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyed = new List<Object>();
        internal static string sceneToLoad;

        /// <summary>
        /// What builds each scene, by the name that SceneManager.LoadScene takes.
        /// </summary>
        public static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();

        /// <summary>
        /// The last scene asked for that nothing here builds.
        /// </summary>
        public static string missingScene;

        /// <summary>
        /// Start once before the first Update of each component on an active object, then Update.
        /// At the end of the frame destroyed objects go, a scene asked for is loaded and the input
        /// of the frame is over.
        /// </summary>
        public static void Frame()
        {
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy))
            {
                Call(behaviour, "Update");
            }

            foreach (Object obj in destroyed)
            {
                if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                }
                else
                {
                    objects.Remove((GameObject)obj);
                }
            }
            destroyed.Clear();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                objects.Clear();
                scenes[scene]();
            }
            Input.mouse0Down = false;
            Input.mouse0Up = false;
        }

        // As in Unity, a throw is logged and the frame goes on.
        private static void Call(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                System.Exception error = e;
                while (error is TargetInvocationException && error.InnerException != null)
                {
                    error = error.InnerException;
                }
                Debug.Log(error.GetType().Name + ": " + error.Message + "\n" + error.StackTrace);
            }
        }
    }
}
