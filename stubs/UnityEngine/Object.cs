// A plain stand-in for the Unity engine: objects, components, transforms and coroutines.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal virtual bool alive => true;

        // False for null and for what is destroyed.
        public static implicit operator bool(Object o) => (object)o != null && o.alive;

        // Copies the original's whole hierarchy (tag, layer, components and their fields); references inside it point at the copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original as GameObject ?? (original as Component).gameObject, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
                for (System.Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || type.Assembly != typeof(Object).Assembly)
                            field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)copies[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            // The copy keeps the source's name, whereas Unity adds (Clone) to the name of the root
            // copy.
            var copy = new GameObject(source.name);
            copy.transform.parent = parent;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1)) copies[component] = copy.AddComponent(component.GetType());
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o && copies.TryGetValue(o, out Object copy)) return copy;
            if (!(value is Object[] array)) return value;
            array = (Object[])array.Clone();
            for (int i = 0; i < array.Length; i++)
                if ((object)array[i] != null && copies.TryGetValue(array[i], out copy)) array[i] = copy;
            return array;
        }

        // The object goes, with its children, at the end of the frame.
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        internal override bool alive => !destroyed;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(System.Type type)
        {
            var component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
        public static GameObject FindWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(o => o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        internal override bool alive => gameObject;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the named method at once up to its first yield; the engine resumes it frame by frame.
        public void StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
            Engine.StartCoroutine(this, routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    // A child's position is its parent's position plus its localPosition; a rotation is the object's own.
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Position ignores the parent's rotation and scale, whereas Unity applies both to the
            // local position.
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
        public Vector3 forward => rotation * Vector3.forward;

        // Keeps the world position; null detaches.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 keep = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = keep;
            }
        }

        public Transform GetChild(int index) => children[index];

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
    }
}
