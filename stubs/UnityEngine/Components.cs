// Stand-in for the engine's built-in components (colliders, Rigidbody, renderers, Material, Light,
// Camera, AudioSource, Animator, Animation, ParticleSystem) and Physics.Raycast. They hold the values
// they are given and draw or play nothing; colliders give axis-aligned bounds for contacts and rays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal struct Bounds
    {
        public Vector3 min, max;
        public bool Overlaps(Bounds o) => min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Size => Vector3.one;
        /// <summary>
        /// Gives an axis-aligned box. Rotation moves the centre but never turns the extents, and
        /// capsules count as their enclosing box, where Unity tests each collider's real shape.
        /// </summary>
        internal Bounds Bounds()
        {
            Vector3 s = transform.lossyScale, c = transform.position + transform.rotation * Vector3.Scale(s, Center);
            Vector3 e = Vector3.Scale(s, Size) / 2;
            e = new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z));
            return new Bounds { min = c - e, max = c + e };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Vector3 Center => center;
        internal override Vector3 Size => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);

        // Upright: within its height, it reaches what lies within its radius of its axis.
        internal bool Reaches(Collider other)
        {
            Vector3 s = transform.lossyScale, c = transform.position + transform.rotation * Vector3.Scale(s, Center);
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            var b = other.Bounds();
            if (other is CapsuleCollider o)
            {
                Vector3 os = o.transform.lossyScale;
                r += o.radius * Math.Max(Math.Abs(os.x), Math.Abs(os.z));
                b.min = b.max = (b.min + b.max) / 2;
            }
            float dx = Math.Max(Math.Max(b.min.x - c.x, c.x - b.max.x), 0), dz = Math.Max(Math.Max(b.min.z - c.z, c.z - b.max.z), 0);
            return dx * dx + dz * dz < r * r;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        bool sleeping;

        public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; sleeping = false; }
        /// <summary>
        /// The position is ignored, so no turning force results, unlike Unity, which also adds
        /// torque about the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);
        public void AddRelativeForce(float x, float y, float z) => AddForce(transform.rotation * new Vector3(x, y, z));
        public void Sleep() { sleeping = true; velocity = Vector3.zero; }

        /// <summary>
        /// Moves by velocity and drag only, with no gravity, collision response or rotation, unlike
        /// Unity's Rigidbody.
        /// </summary>
        internal void Step(float dt)
        {
            if (sleeping) return;
            transform.position += velocity * dt;
            velocity *= Math.Max(0f, 1f - drag * dt);
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(Collider other, Rigidbody body)
        {
            gameObject = body != null ? body.gameObject : other.gameObject;
        }
    }

    public struct RaycastHit
    {
        internal Collider collider;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Engine.Raycast(origin, direction, out hitInfo, maxDistance);
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal Renderer owner;
        public void SetColor(string property, Color color) => values[property] = color;
        public Color GetColor(string property) => values.TryGetValue(property, out var v) ? (Color)v : default;
        public void SetTextureScale(string property, Vector2 scale) => values[property + "_ST.scale"] = scale;
        public void SetTextureOffset(string property, Vector2 offset) => values[property + "_ST.offset"] = offset;
    }

    public class Mesh : Object { }

    public class Renderer : Component
    {
        Material own;
        public bool enabled { get; set; } = true;

        // Each renderer's material is its own: one it doesn't own yet is copied on first use.
        public Material material
        {
            get
            {
                if (own != null && own.owner != this)
                {
                    var copy = new Material { name = own.name, owner = this };
                    foreach (var kv in own.values) copy.values[kv.Key] = kv.Value;
                    own = copy;
                }
                return own;
            }
            set => own = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
        public float time { get; set; } = 5f;
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        /// <summary>
        /// Plays nothing, where Unity starts the source's clip.
        /// </summary>
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal string state = "";
        public float speed { get; set; } = 1f;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = "trigger";
        public void Play(string stateName) => state = stateName;
    }

    public class AnimationClip : Object { }

    public class Animation : Behaviour
    {
        internal string playing = "";
        /// <summary>
        /// Always returns true and only records the name, where Unity returns false when no such
        /// clip can be played.
        /// </summary>
        public bool Play(string clip) { playing = clip; return true; }
    }

    public class ParticleSystem : Component
    {
        Color startColor = Color.white;
        float startLifetime = 5f, duration = 5f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value.color; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value.constant; }
            public float duration { get => system.duration; set => system.duration = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c };
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve { constant = f };
        }
    }
}
