// Stand-in for the Unity engine's platform services: input handed in by the host, the log,
// PlayerPrefs kept in a file, the application, WWW over HttpClient, JsonUtility, sound, the
// Android bridge (its calls are kept; startActivity prints the intent) and vibration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode { Space = 32 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        /// <summary>
        /// Each change rewrites the whole file at once in this stub, while Unity keeps changes in
        /// memory and writes them on PlayerPrefs.Save or on quit.
        /// </summary>
        static void Save(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Save(key, value.ToString());
        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Save(key, value);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, LinuxPlayer = 13 }

    public static class Application
    {
        // UNITY_PERSISTENT_DATA_PATH moves it, so that runs and tests can start clean.
        public static string persistentDataPath => Directory.CreateDirectory(
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer")).FullName;

        public static RuntimePlatform platform => OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        // The host ends the run when this is raised.
        public static event Action quitting;

        /// <summary>
        /// Only prints the URL in this stub, unlike Unity, which opens it in the browser or the app
        /// registered for it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);

        public static void Quit()
        {
            Console.WriteLine("Quit");
            quitting?.Invoke();
        }
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("Vibrate");
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;
        byte[] data;
        string failure;

        public WWW(string url) { request = Get(url); }

        async Task Get(string url)
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                data = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public override bool keepWaiting => !request.IsCompleted;
        public string error => failure;
        public byte[] bytes => data;
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class Texture : Object { }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        /// <summary>
        /// Prints the object's name instead of playing a clip, unlike Unity.
        /// </summary>
        public void Play() => Console.WriteLine("Sound: " + gameObject.name);
    }

    public class AndroidJavaObject
    {
        public readonly string className;
        public readonly List<(string method, object[] args)> calls = new List<(string, object[])>();

        public AndroidJavaObject(string className) { this.className = className; }

        /// <summary>
        /// Records the call and returns the type's default value in this stub, while Unity invokes
        /// the Java method through JNI and converts its result.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add((methodName, args));
            return default;
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add((methodName, args));
            if (methodName == "startActivity")
                foreach (var call in ((AndroidJavaObject)args[0]).calls)
                    Console.WriteLine("Intent " + call.method + ": " + string.Join(" ", call.args));
        }

        // A plain placeholder named after the field.
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(string)
            ? (T)(object)fieldName
            : (T)(object)new AndroidJavaObject(className + "." + fieldName);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
