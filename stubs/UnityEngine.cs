// A plain stand-in for the Unity engine, which can't run here: only the members that src/ and the
// example call, so that the scripts build and run. No rendering, no physics but velocity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World }
    public enum KeyCode { Tab }

    public class Object
    {
        /// <summary>
        /// Only a null check in this stub, whereas Unity's operator also gives false for an object
        /// that has been destroyed.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject() { transform = AddComponent<Transform>(); }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the named method, private ones too, on each component that has it.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var component in components.ToArray())
            {
                var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                    continue;
                received = true;
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            // Unity only logs an error when a required receiver is missing; this stub throws
            // instead. It also reaches built-in components such as the Rigidbody here, while Unity
            // sends only to MonoBehaviour scripts.
            if (!received && options == SendMessageOptions.RequireReceiver)
                throw new MissingMethodException("No receiver for " + methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
    }

    public class MonoBehaviour : Component { }
    public class Camera : Component { }

    public class Transform : Component
    {
        Vector3 angles;
        public Vector3 position;
        /// <summary>
        /// A plain field here: moving a parent does not move its children, unlike Unity, where a
        /// child's position follows its parent.
        /// </summary>
        public Transform parent;

        /// <summary>Degrees, each from 0 to 360.</summary>
        public Vector3 eulerAngles
        {
            get => angles;
            set => angles = new Vector3(Mathf.Repeat360(value.x), Mathf.Repeat360(value.y), Mathf.Repeat360(value.z));
        }

        public Vector3 forward => Quaternion.Euler(angles.x, angles.y, angles.z) * Vector3.forward;

        public void Translate(float x, float y, float z, Space relativeTo) => position += new Vector3(x, y, z);

        /// <summary>Adds the angles: exact for turns about the vertical axis of a level object, as the car makes.</summary>
        public void Rotate(float x, float y, float z) => eulerAngles = angles + new Vector3(x, y, z);

        public void LookAt(Transform target)
        {
            var d = target.position - position;
            eulerAngles = new Vector3(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)), MathF.Atan2(d.x, d.z), 0) * (180 / MathF.PI);
        }
    }

    public class Material
    {
        public Color color;
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// Moves by velocity alone, with no gravity or collisions, whereas a Unity Rigidbody falls
        /// under gravity by default.
        /// </summary>
        void FixedUpdate() { transform.position += velocity * Time.deltaTime; }
    }

    public class ParticleSystem : Component
    {
        public float time;

        /// <summary>
        /// Only counts time, while Unity's Simulate also advances the particles themselves.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(Dot(this, this));
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    /// <summary>A rotation, kept as its Euler angles in degrees.</summary>
    public struct Quaternion
    {
        float x, y, z;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { x = x, y = y, z = z };

        /// <summary>Turns v as Unity does: about z, then x, then y.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Turn(ref v.x, ref v.y, q.z);
            Turn(ref v.y, ref v.z, q.x);
            Turn(ref v.z, ref v.x, q.y);
            return v;
        }

        // Turns the pair (a, b) by degrees, a toward b.
        static void Turn(ref float a, ref float b, float degrees)
        {
            float c = MathF.Cos(degrees * MathF.PI / 180), s = MathF.Sin(degrees * MathF.PI / 180), a0 = a;
            a = a0 * c - b * s;
            b = a0 * s + b * c;
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        internal static float Repeat360(float a) => (a % 360 + 360) % 360;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        /// <summary>Like Lerp, but the short way round the circle.</summary>
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = Repeat360(b - a);
            return Lerp(a, a + (delta > 180 ? delta - 360 : delta), t);
        }
    }

    /// <summary>Set by the host each frame.</summary>
    public static class Time
    {
        public static float time, deltaTime, realtimeSinceStartup;
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Input
    {
        /// <summary>The keys pressed this frame; the host marks and clears them.</summary>
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }
}
