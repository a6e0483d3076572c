// Stand-in for Unity's runtime services and value types (Time, WaitForSeconds, Random, Debug, Input,
// Application, PlayerPrefs, AudioSource, AudioClip, Vector3, Color, KeyCode and the inspector's
// attributes): a plain replacement of the engine that lets the game's scripts run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public enum KeyCode { Escape }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public static class Time
    {
        /// <summary>The frame's length in scaled time, so 0 while timeScale is 0.</summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        /// <summary>The engine's log, on standard error.</summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Input
    {
        internal static KeyCode[] released = new KeyCode[0];

        public static bool GetKeyUp(KeyCode key) => Array.IndexOf(released, key) >= 0;
    }

    public static class Application
    {
        /// <summary>The Assets folder under the working folder, as the editor's is the project's.</summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        public static void OpenURL(string url) => Console.WriteLine("Opens " + url);

        public static void Quit()
        {
            EngineHost.quit = true;
        }
    }

    /// <summary>Kept in PlayerPrefs.txt in the working folder, so values last from one run to the next.</summary>
    public static class PlayerPrefs
    {
        static readonly string path = Path.GetFullPath("PlayerPrefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int value) ? value : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save() => File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Prints what it plays instead of playing it.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool loop;
        public AudioClip clip;

        public void Play() => Console.WriteLine(Playing(clip) + (loop ? ", looping" : ""));

        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine(Playing(oneShot));

        string Playing(AudioClip played) => (mute ? "(muted) " : "") + "plays " + played.name;
    }
}
