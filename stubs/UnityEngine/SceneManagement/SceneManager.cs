// Stand-in for Unity's UnityEngine.SceneManagement (scene loading): scenes are builders the host
// registers by name; loading destroys what is not DontDestroyOnLoad and runs the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A scene load in progress. Held back (allowSceneActivation false) it stays at
    /// progress 0.9; it loads at the end of the frame once allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0.9f;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> pending = new List<(string, AsyncOperation)>();
        static string activeScene = "";

        /// <summary>Host: the code that builds the named scene (a scene without one loads empty).</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        /// <summary>Loads at the end of the current frame, or at once outside a frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame) pending.Add((sceneName, null));
            else Load(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, op));
            return op;
        }

        /// <summary>Only one scene is ever loaded here: nothing to do.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) => new AsyncOperation { isDone = true };

        internal static void RunPendingLoads()
        {
            for (int i = 0; i < pending.Count;)
            {
                var (name, op) = pending[i];
                if (op != null && !op.allowSceneActivation) { i++; continue; }
                pending.RemoveAt(i);
                Load(name);
                if (op != null) op.isDone = true;
            }
        }

        static void Load(string sceneName)
        {
            foreach (var go in Engine.objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
            activeScene = sceneName;
            if (builders.TryGetValue(sceneName, out var build)) build();
        }

        internal static void Reset()
        {
            builders.Clear();
            pending.Clear();
            activeScene = "";
        }
    }
}
