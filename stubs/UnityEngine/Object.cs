/*
 * Stand-in for the game engine (Unity), not the engine itself: the scene objects the screen scripts
 * use. A GameObject holds a Transform and its components; roots are kept in a list so Find can
 * resolve "/Root/Child" paths and EngineHost can step them. No rendering, no scenes on disk.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void DestroyImmediate(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.m_bDestroyed = true;
                go.transform.SetParent(null, false);
                GameObject.s_Roots.Remove(go);
                foreach (Transform child in go.transform.m_Children.ToArray())
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_bDestroyed;
        private bool m_bActiveSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            s_Roots.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return m_bActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_bActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Switching an object off stops the coroutines of the behaviours on it and its children.
        /// </summary>
        public void SetActive(bool value)
        {
            m_bActiveSelf = value;
            if (!value)
            {
                // Children already off had theirs stopped when they were switched off.
                foreach (MonoBehaviour script in transform.GetComponentsInChildren<MonoBehaviour>())
                {
                    script.m_Routines.Clear();
                }
            }
        }

        /// <summary>
        /// Looks up "/Root/Child/..." from the scene's roots.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            GameObject found = s_Roots.Find(root => root.name == parts[0]);
            for (int i = 1; i < parts.Length && found != null; i++)
            {
                Transform child = found.transform.m_Children.Find(t => t.gameObject.name == parts[i]);
                found = child == null ? null : child.gameObject;
            }
            return found;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Creates the component and runs its Awake at once.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));
            EngineHost.Invoke(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_Components.Find(c => type.IsInstanceOfType(c));
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// The T components on this object and, depth first, on its active children.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(gameObject, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject gameObject, List<T> found) where T : Component
        {
            foreach (Component component in gameObject.m_Components)
            {
                if (component is T)
                {
                    found.Add((T)component);
                }
            }
            foreach (Transform child in gameObject.transform.m_Children)
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, found);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bStarted;
        internal readonly List<EngineHost.Routine> m_Routines = new List<EngineHost.Routine>();

        /// <summary>
        /// Runs the routine up to its first yield now; EngineHost resumes it on later frames.
        /// </summary>
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            EngineHost.Routine running = new EngineHost.Routine(routine);
            if (running.Advance(0.0f))
            {
                m_Routines.Add(running);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition;

        public Transform parent { get; private set; }

        /// <summary>
        /// Moves this object under parent, or back to the scene's roots when parent is null. With no
        /// world positions here, worldPositionStays changes nothing.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (this.parent != null)
            {
                this.parent.m_Children.Remove(this);
            }
            else
            {
                GameObject.s_Roots.Remove(gameObject);
            }
            this.parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
            }
            else if (!gameObject.m_bDestroyed)
            {
                GameObject.s_Roots.Add(gameObject);
            }
        }
    }
}
