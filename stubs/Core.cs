// Stand-in for Unity's engine (UnityEngine), written for this project: not Unity's code.
// Math, time, randomness, logging, preferences and the attributes the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static Vector2 operator *(Vector2 v, float k) => new Vector2(v.x * k, v.y * k);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00})");
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float k) => new Vector3(v.x * k, v.y * k, v.z * k);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var gap = target - current;
            float length = gap.magnitude;
            return length <= maxDistanceDelta || length == 0 ? target : current + gap * (maxDistanceDelta / length);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static readonly System.Random Source = new System.Random();
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
        public static int Range(int min, int max) => max > min ? Source.Next(min, max) : min;

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2 * MathF.PI), radius = MathF.Sqrt(Range(0f, 1f));
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }
    }

    /// <summary>Fixed steps of 1/60 s; the Player runs each frame.</summary>
    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Unity measures deltaTime from real frame times; here it never varies, so Time.time at
        /// frame 90 is 1.5 s.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => frameCount / 60f;
    }

    /// <summary>Logs go to standard error, so the Player's lines on standard output stay clean.</summary>
    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    /// <summary>Nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity writes preferences to storage, so they survive a restart; these are lost when the
        /// process ends. Engine.Start does not clear them, so a second Start in the same process
        /// still sees them.
        /// </summary>
        static readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        public static void SetFloat(string key, float value) => Floats[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => Floats.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class Application
    {
        /// <summary>Sends OnApplicationQuit to every behaviour, then the Player stops.</summary>
        public static void Quit() => Engine.Quit();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// Engine.Add never looks at this attribute, so adding a component does not add the components
    /// it requires, whereas Unity adds any that are missing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    /// <summary>
    /// Unity's enum also has AfterAssembliesLoaded, BeforeSplashScreen and SubsystemRegistration;
    /// this one has only the two points Engine.Start runs.
    /// </summary>
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) => this.loadType = loadType;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
