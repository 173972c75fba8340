// Stand-in for the Unity engine (UnityEngine): a plain, small engine that lets the game's scripts run
// without Unity. It keeps the scene's objects, calls the scripts' Awake, OnEnable, Start and Update by
// name, runs coroutines and destroys objects at the end of a frame. Nothing is drawn: the start program
// prints the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable 660, 661 // == is Unity's null check; Equals stays reference equality
    public class Object
    {
        private string ownName;
        internal bool destroyed;

        public virtual string name
        {
            get { return ownName; }
            set { ownName = value; }
        }

        internal virtual bool IsGone()
        {
            return destroyed;
        }

        // As in Unity, an object that was destroyed compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object) a == null || a.IsGone();
            bool bNull = (object) b == null || b.IsGone();
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        internal Object Copy()
        {
            return (Object) MemberwiseClone();
        }

        public static Object Instantiate(Object original)
        {
            GameObject clone = ((GameObject) original).CloneTree(null);
            clone.name = original.name + "(Clone)";
            Engine.Enter(clone);
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T) Instantiate((Object) original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored, and the position is set only after the clone has
            // entered the scene, so its Awake sees the prefab's position; Unity applies both
            // before Awake.
            GameObject clone = (GameObject) Instantiate(original);
            clone.transform.position = position;
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here, and a component fails the cast, whereas
            // Unity removes just that component.
            Engine.toDestroy.Add((GameObject) obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component) target).gameObject;
            // This marks the whole root as kept even when target is a child; Unity keeps only root
            // objects and warns for any other.
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>()
                .FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /// <summary>
        /// Only the getter is overridden, so setting a component's name stores it on the component,
        /// where reads never show it; Unity renames the GameObject.
        /// </summary>
        public override string name
        {
            get { return gameObject.name; }
        }

        internal override bool IsGone()
        {
            return gameObject.destroyed;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                // Disabling calls no OnDisable, unlike Unity.
                bool wake = value && !isEnabled && gameObject.inScene && gameObject.activeInHierarchy;
                isEnabled = value;
                if (wake)
                    Engine.Call(this, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this, steps = routine });
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        private bool active = true;
        internal bool inScene;
        internal bool keep;

        /// <summary>
        /// A new object stays out of the scene (a prefab, or a part of a scene being laid out)
        /// until Engine.Enter puts it in. A RectTransform among the types replaces the Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!inScene || was == activeInHierarchy)
                return;
            // Deactivating calls no OnDisable, unlike Unity; it only stops the coroutines of
            // objects that are now inactive.
            if (value)
                Engine.Wake(this);
            else
                Engine.routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // An added component gets no Awake or OnEnable, even on an object already in the
            // scene, whereas Unity calls them at once; Start still comes with the next frame.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Any tag is accepted and an unknown one gives an empty array, whereas Unity throws
            // for a tag that is not defined.
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        internal GameObject CloneTree(Transform parent)
        {
            GameObject clone = (GameObject) Copy();
            clone.inScene = clone.keep = false;
            // Components are copied member by member, so a field that refers to another object in
            // the tree still points at the original; Unity points it at the clone's copy.
            clone.components = components.Select(c => (Component) c.Copy()).ToList();
            foreach (Component c in clone.components)
            {
                c.gameObject = clone;
                if (c is Behaviour b)
                    b.awoken = b.started = false;
            }

            clone.transform = clone.GetComponent<Transform>();
            clone.transform.children = new List<Transform>();
            clone.transform.parentTransform = parent;
            parent?.children.Add(clone.transform);
            foreach (Transform child in transform)
                child.gameObject.CloneTree(clone.transform);
            return clone;
        }
    }

    /// <summary>
    /// Position only: the world position is the parent's plus localPosition.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 one = new Vector3(1, 1, 1);

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Round(float f)
        {
            return (float) Math.Round(f);
        }
    }

    public static class Random
    {
        private static System.Random source = new System.Random();

        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return source.Next(min, max);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields with fixed defaults that the start program may overwrite; in
        /// Unity they are read-only and report the real screen.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
    }

    /// <summary>
    /// A blank placeholder: the game's sounds are missing, a clip is only its name.
    /// </summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
                Console.WriteLine("Sound: " + clip.name);
        }
    }

    public class Animation : Behaviour
    {
        public void Play()
        {
            Console.WriteLine("Animation: " + name + " " + GetComponent<UI.Text>()?.text);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }
    }

    /// <summary>
    /// Kept in a small file of "key=value" lines, so that values outlive the program.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string file = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");

        private static Dictionary<string, int> Read()
        {
            return !File.Exists(file) ? new Dictionary<string, int>()
                : File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
        }

        public static int GetInt(string key)
        {
            return Read().TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// Holds the prefabs that the start program registers under their paths.
    /// </summary>
    public static class Resources
    {
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path, Type type)
        {
            // The type is ignored here, unlike Unity, which loads only an asset of that type.
            return assets.TryGetValue(path, out Object asset) ? asset : null;
        }
    }

    /// <summary>
    /// The engine's loop: the scene's objects, the coroutines, and one frame at a time.
    /// </summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double resumeAt;
            public int frame;
        }

        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        public static string sceneName;
        internal static string sceneToLoad;
        /// <summary>Lays out the named scene; set by the start program.</summary>
        public static Action<string> sceneLoader;
        private static double time;
        private static int frameCount;

        /// <summary>
        /// Puts an object and its children into the scene: Awake and OnEnable where active.
        /// </summary>
        public static void Enter(GameObject go)
        {
            AddTree(go);
            Wake(go);
        }

        private static void AddTree(GameObject go)
        {
            go.inScene = true;
            objects.Add(go);
            foreach (Transform child in go.transform)
                AddTree(child.gameObject);
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }

                if (b.enabled)
                    Call(b, "OnEnable");
            }

            foreach (Transform child in go.transform)
                Wake(child.gameObject);
        }

        internal static void Call(Behaviour b, string method)
        {
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static bool Runs(Behaviour b)
        {
            return b.gameObject.activeInHierarchy && b.enabled;
        }

        /// <summary>
        /// Runs a coroutine to its next yield; it is kept until then if it yields.
        /// </summary>
        internal static void Resume(Routine routine)
        {
            if (!routine.steps.MoveNext())
                return;
            routine.frame = frameCount;
            routine.resumeAt = time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            routines.Add(routine);
        }

        /// <summary>
        /// One frame: Start where due, Update, the coroutines, then a pending scene load and the destroys,
        /// so an object destroyed in Awake while a scene is laid out never starts.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                if (Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }

            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && Runs(b))
                    Call(b, "Update");
            }

            foreach (Routine routine in routines.ToList())
            {
                if (routines.Contains(routine) && routine.frame < frameCount && time >= routine.resumeAt - 1e-4)
                {
                    routines.Remove(routine);
                    Resume(routine);
                }
            }

            if (sceneToLoad != null)
            {
                sceneName = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList())
                    DestroyNow(go);
                sceneLoader(sceneName);
            }

            foreach (GameObject go in toDestroy.ToList())
                DestroyNow(go);
            toDestroy.Clear();
        }

        private static void DestroyNow(GameObject go)
        {
            go.transform.parent = null;
            foreach (Transform child in go.transform)
                DestroyNow(child.gameObject);
            go.destroyed = true;
            objects.Remove(go);
            routines.RemoveAll(r => r.owner.gameObject.destroyed);
        }
    }
}
