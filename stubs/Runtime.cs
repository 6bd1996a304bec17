// Stand-in for the Unity engine's runtime classes (not Unity's code): maths, random numbers,
// logging, application paths, prefs, resources, JSON, sprites, particles, animators and waits.
// JsonUtility hands on to Newtonsoft.Json with Unity's field rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Vectors, colours and maths carry only the few operators and members used. Application.Quit
    /// and Animator.SetTrigger report to the host instead of acting on a window or an animation.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    /// <summary>Seeded and repeatable.</summary>
    public static class Random
    {
        /// <summary>
        /// Each run starts from seed 0, so results repeat, whereas Unity seeds its generator at
        /// startup.
        /// </summary>
        static System.Random source = new System.Random(0);
        public static void InitState(int seed) => source = new System.Random(seed);
        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
        /// <summary>
        /// max is never reached because NextDouble stays below 1, unlike Unity's float Range, which
        /// includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>As Unity's on Linux, under the user's local application data; settable.</summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "DefaultCompany", "Game");
        public static void Quit() => Host.QuitRequested = true;
    }

    /// <summary>Nothing is stored: every read gives the default.</summary>
    public static class PlayerPrefs
    {
        public static int GetInt(string key, int defaultValue) => defaultValue;
        public static string GetString(string key, string defaultValue) => defaultValue;
    }

    public static class Screen
    {
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public class TextAsset : Object
    {
        public string text;
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>The TextAsset of Assets/Resources/name.json under the working folder, or null.</summary>
        public static Object Load(string name, Type type)
        {
            // The type argument is ignored and only .json files are looked for, while Unity's Load
            // also finds text assets with other extensions such as .txt and returns an asset of
            // the type asked for.
            string path = Path.Combine("Assets", "Resources", name + ".json");
            return File.Exists(path) ? new TextAsset { name = name, text = File.ReadAllText(path) } : null;
        }
    }

    /// <summary>
    /// Unity's rules: only fields the game's classes declare, public or [SerializeField]; no
    /// properties, statics, dictionaries or engine object references; enums as numbers; an
    /// overwrite replaces lists.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityFields(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj, bool prettyPrint = false) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings);

        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                Host.GameFields(t).Where(Serialized).Cast<MemberInfo>().ToList();

            static bool Serialized(FieldInfo f)
            {
                Type t = f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments().Last() : f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                bool dictionary = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>);
                return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !dictionary && !typeof(Object).IsAssignableFrom(t);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    /// <summary>A blank placeholder: there is no art.</summary>
    public class Sprite : Object { }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        /// <summary>The trigger is what the player would see played: the host shows it.</summary>
        public void SetTrigger(string trigger) => Host.Shown.Add(name + ": " + trigger);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>One clock here: the host's frames.</summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }
}
