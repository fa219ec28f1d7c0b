// A plain stand-in for the Unity engine: the host's side. It keeps the loaded scene's objects and runs a frame in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // The loaded scene's objects; prefabs are kept out of it.
        public static readonly List<GameObject> objects = new List<GameObject>();
        // What builds each scene, by name.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        internal static string requested;
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static int frame;

        class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float wait;
            public int frame;
        }

        // Keeps an original for Instantiate out of the scene: never found, updated or hit.
        public static void MakePrefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children) MakePrefab(child.gameObject);
        }

        public static void Load(string name)
        {
            foreach (GameObject o in objects.ToArray()) Remove(o);
            coroutines.Clear();
            touching.Clear();
            requested = null;
            scene = name;
            Console.WriteLine("scene " + name);
            scenes[name]();
        }

        public static void Step(float deltaTime, params KeyCode[] held)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Input.down = new HashSet<KeyCode>(held.Except(Input.held));
            Input.held = new HashSet<KeyCode>(held);

            // Start runs here for every script, enabled or not, whereas Unity calls Start only for
            // an enabled script.
            foreach (MonoBehaviour script in Scripts())
                if (!script.started)
                {
                    script.started = true;
                    Call(script, "Start");
                }

            foreach (Rigidbody2D body in objects.SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
            {
                // Bodies move by velocity times this frame's time, with no gravity and no stop at
                // solid colliders, unlike Unity's fixed-step physics.
                body.transform.position += (Vector3)(body.velocity * deltaTime);
                if (body.angularVelocity != 0f) body.transform.eulerAngles += new Vector3(0f, 0f, body.angularVelocity * deltaTime);
            }
            SendTriggers();

            foreach (MonoBehaviour script in Scripts())
                if (script.started && script.enabled) Call(script, "Update");

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.owner || (c.frame < frame && (c.wait -= deltaTime) <= 1e-4f && !Resume(c))) coroutines.Remove(c);

            foreach (GameObject o in destroyed) Remove(o);
            destroyed.Clear();
            if (requested != null) Load(requested);
        }

        internal static IEnumerable<BoxCollider2D> Colliders() => objects.SelectMany(o => o.components.OfType<BoxCollider2D>());

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (Resume(c)) coroutines.Add(c);
        }

        // Runs a coroutine up to its next yield; false once it has ended.
        static bool Resume(Coroutine c)
        {
            if (!c.routine.MoveNext()) return false;
            // Anything other than WaitForSeconds, WaitForEndOfFrame included, resumes on the next
            // frame, whereas Unity resumes WaitForEndOfFrame late in the same frame.
            c.wait = c.routine.Current is WaitForSeconds w ? w.seconds : 0f;
            c.frame = frame;
            return true;
        }

        // OnTriggerEnter2D goes to every script on both objects when two colliders start to overlap and one is a trigger.
        static void SendTriggers()
        {
            List<BoxCollider2D> boxes = Colliders().ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            // Pairs need no Rigidbody2D here, unlike Unity, which sends trigger messages only when
            // one of the two objects has one.
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (boxes[i].gameObject != boxes[j].gameObject && (boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].Overlaps(boxes[j]))
                        now.Add((boxes[i], boxes[j]));
            (BoxCollider2D, BoxCollider2D)[] entered = now.Except(touching).ToArray();
            touching = now;
            foreach ((BoxCollider2D a, BoxCollider2D b) in entered)
            {
                foreach (MonoBehaviour script in a.gameObject.components.OfType<MonoBehaviour>()) Call(script, "OnTriggerEnter2D", b);
                foreach (MonoBehaviour script in b.gameObject.components.OfType<MonoBehaviour>()) Call(script, "OnTriggerEnter2D", a);
            }
        }

        static List<MonoBehaviour> Scripts() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Call(MonoBehaviour script, string method, params object[] args) =>
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, args);

        static void Remove(GameObject o)
        {
            o.destroyed = true;
            objects.Remove(o);
            o.transform.parent?.children.Remove(o.transform);
            foreach (Transform child in o.transform.children.ToArray()) Remove(child.gameObject);
        }
    }
}
