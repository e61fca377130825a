// Stand-in for Unity's Application: level loading through a scene loader that the host
// registers, the data folders (env UNITY_DATA_PATH, default ./.gamedata) and fixed player facts.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        /// <summary>Set by the host: builds the named scene's objects (called by LoadLevel after the
        /// old scene's objects are gone, before OnLevelWasLoaded is sent).</summary>
        public static Action<string> SceneLoader;

        /// <summary>The build's scene list: a scene's index is its place here; LoadLevel(int)
        /// reads it, and a name loaded that is not here is added at the end.</summary>
        public static readonly List<string> Levels = new List<string>();

        public static string loadedLevelName { get; internal set; }
        public static int loadedLevel { get; internal set; }
        public static bool isLoadingLevel { get; internal set; }
        public static int levelCount { get { return Levels.Count; } }

        public static void LoadLevel(string name) { EngineLoop.Load(name, false); }
        public static void LoadLevel(int index) { EngineLoop.Load(LevelName(index), false); }
        public static void LoadLevelAdditive(string name) { EngineLoop.Load(name, true); }
        public static void LoadLevelAdditive(int index) { EngineLoop.Load(LevelName(index), true); }

        static string LevelName(int index)
        {
            return index >= 0 && index < Levels.Count ? Levels[index] : index.ToString();
        }

        internal static int LevelIndex(string name)
        {
            int i = Levels.IndexOf(name);
            if (i >= 0) return i;
            Levels.Add(name);
            return Levels.Count - 1;
        }

        internal static void ResetLevel()
        {
            loadedLevelName = "";
            loadedLevel = 0;
            isLoadingLevel = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static string Folder(string env, string fallback)
        {
            string p = Environment.GetEnvironmentVariable(env);
            p = Path.GetFullPath(string.IsNullOrEmpty(p) ? fallback : p);
            Directory.CreateDirectory(p);
            return p;
        }

        public static string persistentDataPath { get { return Folder("UNITY_DATA_PATH", ".gamedata"); } }
        public static string temporaryCachePath { get { return Folder("UNITY_CACHE_PATH", Path.Combine(persistentDataPath, "cache")); } }
        /// <summary>env UNITY_APP_DATA, default ./data: the game's bundled files.</summary>
        public static string dataPath { get { return Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_APP_DATA") ?? "data"); } }
        public static string streamingAssetsPath { get { return dataPath; } }

        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static bool isEditor { get { return false; } }

        public static void OpenURL(string url) { Console.WriteLine("[Application.OpenURL] " + url); }

        public static void Quit()
        {
            Console.WriteLine("[Application.Quit]");
            EngineLoop.SendToAll("OnApplicationQuit", null);
            EngineLoop.QuitRequested = true;
        }
    }
}
