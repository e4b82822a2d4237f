// Stand-in for the Unity engine (UnityEngine): only the members the game calls. Engine.cs plays the
// engine's part (frames, coroutines, backgrounding, quitting).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // Like the engine's: false for null and for a destroyed object.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        /// <summary>
        /// Does nothing here. Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        // Awake runs at once, as the engine does.
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { name = name, gameObject = this };
            components.Add(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components)
                if (c is T found) return found;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(System.Collections.IEnumerator routine) { Engine.StartCoroutine(this, routine); }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field here, so position.x can be changed in place. In Unity, position is a
        /// property returning a copy, and setting its x directly does not compile.
        /// </summary>
        public Vector3 position;
        public Vector3 eulerAngles;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        public override string ToString() { return string.Format("({0:0.###}, {1:0.###}, {2:0.###})", x, y, z); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public void Play() { Console.WriteLine(name + " plays " + (clip ? clip.name : "nothing")); }
    }

    public class HideInInspector : Attribute { }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    public static class Time
    {
        /// <summary>
        /// Moves only when Engine.Frame or Engine.Background adds time, not with the wall clock as
        /// in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }

        /// <summary>
        /// Set to the exact length of the last frame, with no smoothing as Unity applies.
        /// </summary>
        public static float smoothDeltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

        public static float Abs(float f) { return f < 0 ? -f : f; }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // max is exclusive
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Application
    {
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    // Kept in the JSON file that `path` names (PLAYERPREFS_FILE, else playerprefs.json); Save writes it.
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";

        static Dictionary<string, string> prefs;
        static string loadedFrom;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (loadedFrom != path)
                {
                    loadedFrom = path;
                    prefs = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static string GetString(string key)
        {
            string value;
            return Prefs.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static int GetInt(string key)
        {
            int value;
            return int.TryParse(GetString(key), out value) ? value : 0;
        }

        public static void SetString(string key, string value) { Prefs[key] = value; }

        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }

        public static void DeleteAll() { Prefs.Clear(); }

        public static void Save() { File.WriteAllText(path, JsonConvert.SerializeObject(Prefs)); }
    }

    // A real GET through the machine's client (which honours http_proxy); it is done when constructed.
    public class WWW
    {
        // Besides the machine's trusted certificates, the one in this file (TRUSTED_CERT_FILE), where set: the
        // server stand-in's, whose certificate names the game's host but is signed by no authority.
        public static string trustedCertFile = Environment.GetEnvironmentVariable("TRUSTED_CERT_FILE");

        static WWW()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None
                || (errors == SslPolicyErrors.RemoteCertificateChainErrors && trustedCertFile != null && certificate.GetRawCertDataString() == new X509Certificate(trustedCertFile).GetRawCertDataString());
        }

        public string text { get; private set; }

        public string error { get; private set; }

        /// <summary>
        /// The download finishes inside the constructor, and text or error is set before it
        /// returns. Unity's WWW loads asynchronously.
        /// </summary>
        public WWW(string url)
        {
            try
            {
                using (var client = new WebClient())
                    text = client.DownloadString(url);
            }
            catch (WebException e)
            {
                error = e.Message;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
