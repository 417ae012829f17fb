// Stand-in for Unity's platform services (UnityEngine): Debug printing to the console,
// Application (the host chooses persistentDataPath; Quit raises quitting; OpenURL prints),
// Screen (the host sets its size and dpi), PlayerPrefs (in memory; Save writes a file under
// persistentDataPath that the next start reads), Input fed by the host, and SceneManager
// loading scenes that the host registers by build index.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");
        public static int targetFrameRate { get; set; } = -1;
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 400;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File)
                        ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    /// <summary>A real ping of the address given; isDone once it is answered.</summary>
    public sealed class Ping
    {
        readonly System.Threading.Tasks.Task<System.Net.NetworkInformation.PingReply> reply;

        public Ping(string address)
        {
            reply = new System.Net.NetworkInformation.Ping().SendPingAsync(address, 2000);
        }

        public bool isDone => reply.IsCompletedSuccessfully && reply.Result.Status == System.Net.NetworkInformation.IPStatus.Success;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();

        /// <summary>The host's key press: GetKeyDown answers true during the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed[key] = Time.frameCount + 1;

        public static bool GetKeyDown(KeyCode key) => pressed.TryGetValue(key, out var f) && f == Time.frameCount;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static int? pending;

        static SceneManager()
        {
            EngineLoop.EndOfFrame += () =>
            {
                if (pending is int index)
                {
                    pending = null;
                    Load(index);
                }
            };
        }

        /// <summary>The host registers what each build index builds.</summary>
        public static void Register(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        /// <summary>Inside a frame the load happens at its end, as in Unity; otherwise at once.</summary>
        public static void LoadScene(int buildIndex)
        {
            if (EngineLoop.InFrame) pending = buildIndex;
            else Load(buildIndex);
        }

        static void Load(int index)
        {
            EngineLoop.UnloadScene();
            scenes[index].build();
        }
    }
}
