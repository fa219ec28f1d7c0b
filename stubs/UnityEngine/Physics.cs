// A plain stand-in for the Unity engine: layers, box colliders, overlap and line queries, and bodies that only move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0 };

        // A name not met before gets the next free number.
        public static int NameToLayer(string layerName)
        {
            if (!layers.TryGetValue(layerName, out int layer)) layers[layerName] = layer = layers.Count;
            return layer;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    // An axis-aligned box centred on its object.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        Vector2 min => (Vector2)transform.position - size * 0.5f;
        Vector2 max => (Vector2)transform.position + size * 0.5f;

        internal bool Overlaps(BoxCollider2D other) =>
            min.x < other.max.x && other.min.x < max.x && min.y < other.max.y && other.min.y < max.y;

        internal bool Overlaps(Vector2 center, float radius)
        {
            float dx = center.x - Math.Clamp(center.x, min.x, max.x), dy = center.y - Math.Clamp(center.y, min.y, max.y);
            return dx * dx + dy * dy < radius * radius;
        }

        // True also for a segment lying inside the box.
        internal bool Crosses(Vector2 start, Vector2 end)
        {
            float enter = 0f, exit = 1f;
            return Slab(start.x, end.x - start.x, min.x, max.x, ref enter, ref exit) && Slab(start.y, end.y - start.y, min.y, max.y, ref enter, ref exit);
        }

        static bool Slab(float from, float delta, float low, float high, ref float enter, ref float exit)
        {
            if (delta == 0f) return from >= low && from <= high;
            float a = (low - from) / delta, b = (high - from) / delta;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => (object)hit.collider != null;
    }

    public static class Physics2D
    {
        // The scripts cast with distance 0: does a circle here overlap a collider on these layers.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) =>
            Hit(layerMask, box => box.Overlaps(origin, radius));

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) =>
            Hit(layerMask, box => box.Crosses(start, end));

        static RaycastHit2D Hit(int layerMask, Func<BoxCollider2D, bool> test) =>
            new RaycastHit2D { collider = Engine.Colliders().FirstOrDefault(box => (layerMask & 1 << box.gameObject.layer) != 0 && test(box)) };
    }

    // Mass 1, no gravity, drag or collision response: each frame it moves by its velocity and turns by its spin.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;

        // One 0.02 s physics step's push.
        public void AddForce(Vector2 force) => velocity += force * 0.02f;
        public void AddTorque(float torque) => angularVelocity += torque * 0.02f * 57.29578f;
    }
}
