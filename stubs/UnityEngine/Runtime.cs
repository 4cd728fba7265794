// Stand-in for UnityEngine's runtime services and plain data components (not the real engine):
// Time, Input, Cursor, Application, JsonUtility, Debug, Camera, audio, renderers and textures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            deltaTime = time = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum KeyCode { B, H, J, Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>The start's typed input: held for the next frame only.</summary>
        public static void Press(KeyCode key) => keys.Add(key);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>
        /// GetKeyDown stays true until Clear empties the set, unlike Unity, where it is true only
        /// in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        internal static void Clear()
        {
            keys.Clear();
            axes.Clear();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool isQuitting { get; internal set; }

        /// <summary>Settings folder: UNITY_PERSISTENT_DATA_PATH, else a folder in the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Quit only sets isQuitting, unlike Unity, which closes the running player.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public static class JsonUtility
    {
        static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty };
        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine(exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class AudioListener : Behaviour { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, spatialBlend;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets isPlaying, which never turns false again; Unity plays the clip and clears
        /// isPlaying when it ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Texture2D : Object { }

    public class Gradient { }
}
