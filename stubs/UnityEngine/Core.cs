// Stand-in for the Unity engine (not Unity): time, maths, logging, files, screen, audio and sprites,
// with no renderer or sound device behind them.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float frameSeconds;
        private static double realtime;

        public static float timeScale = 1f;
        public static int frameCount;

        public static float deltaTime { get { return frameSeconds * timeScale; } }

        public static float unscaledDeltaTime { get { return frameSeconds; } }

        /// <summary>
        /// Unscaled seconds of simulated frames since the host started.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realtime; } }

        internal static void Advance(float seconds)
        {
            frameSeconds = seconds;
            realtime += seconds;
            frameCount++;
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// The upper bound is excluded; an empty range gives min.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The result is always below max, since NextDouble stays under 1; Unity's float Range
            // can also return max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = t < 0f ? 0f : (t > 1f ? 1f : t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString()
        {
            // Prints x and y only; Unity's Vector3 prints all three components.
            return "(" + x + ", " + y + ")";
        }
    }

    /// <summary>
    /// Holds the Euler angles it was made from; nothing here rotates.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion rotation = new Quaternion();
            rotation.eulerAngles = new Vector3(x, y, z);
            return rotation;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0f, 0f, 0f); } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public static class Application
    {
        /// <summary>
        /// The folder named by PERSISTENT_DATA_PATH, else "persistent" under the current directory.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            // Only prints a line, and the program keeps running, where a Unity player quits.
            Console.WriteLine("[Application] quit");
        }

        public static void OpenURL(string url)
        {
            // Only prints the address; Unity opens it in the system's browser.
            Console.WriteLine("[Application] open " + url);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/(path).* beside the build output; null when there is no such file.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            // Any type but TextAsset gives null here, where Unity loads other asset types too.
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                TextAsset asset = new TextAsset();
                asset.name = Path.GetFileName(path);
                asset.text = File.ReadAllText(file);
                return asset as T;
            }
            return null;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;

        public Resolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The display's modes, one per size and refresh rate, sorted by size.
        /// </summary>
        public static Resolution[] resolutions = { new Resolution(1280, 720), new Resolution(1280, 720), new Resolution(1600, 900), new Resolution(1920, 1080), new Resolution(1920, 1080) };
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Only the fullscreen flag is kept and the size is just printed, where Unity resizes
            // the window.
            fullScreen = fullscreen;
            Console.WriteLine("[Screen] " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 150f;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// Keeps its clip and levels; there is no sound device to play them on.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// A plain field with no clamping, where Unity keeps an AudioSource's volume between 0 and
        /// 1.
        /// </summary>
        public float volume = 1f;
        public bool mute;

        public void Play()
        {
        }
    }
}
