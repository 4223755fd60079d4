// Stand-in for Unity's UnityEngine (engine core): Time, Debug (lines on standard output),
// Application, Resources (no assets), PlayerPrefs (in memory) and Gizmos (nothing drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeExact, fixedAccumulator;
        internal static bool inFixedStep;
        static float frameDelta, unscaledFrameDelta, scale = 1f;

        public static float time => (float)timeExact;
        /// <summary>Scaled frame time; fixedDeltaTime inside FixedUpdate, as Unity does.</summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime => unscaledFrameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>0 pauses: deltaTime 0 and no FixedUpdate.</summary>
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledFrameDelta = dt;
            // The frame time is not capped in this stub; Unity limits deltaTime to
            // Time.maximumDeltaTime.
            frameDelta = dt * scale;
            timeExact += frameDelta;
        }

        internal static void Reset()
        {
            timeExact = fixedAccumulator = 0;
            frameDelta = unscaledFrameDelta = 0f;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixedStep = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + (message ?? "Null"));
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + (message ?? "Null"));
        public static void LogError(object message) => Console.WriteLine("[error] " + (message ?? "Null"));
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>Asks the host to stop (EngineHost.QuitRequested).</summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Resources
    {
        /// <summary>There are no asset files here: always null.</summary>
        public static T Load<T>(string path) where T : Object => null;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
