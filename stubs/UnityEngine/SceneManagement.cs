// Stand-in for UnityEngine.SceneManagement: scenes are registered by the start with a build action (the part a scene asset
// plays) and loaded by name, path or build index at the start of the next frame. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string Name;
        public string Path;
        public int BuildIndex;
        public Action Build;
        public bool Loaded;
    }

    /// <summary>
    /// Only Single exists in this stub; Unity's enum also has Additive, which loads a scene beside
    /// those already open.
    /// </summary>
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal readonly SceneData Data;

        internal Scene(SceneData data)
        {
            Data = data;
        }

        public string name => Data?.Name;

        public string path => Data?.Path;

        public int buildIndex => Data?.BuildIndex ?? -1;

        public GameObject[] GetRootGameObjects()
        {
            SceneData data = Data;
            return EngineRuntime.LiveObjects().Where(g => g.transform.parent == null && g.SceneData == data).ToArray();
        }

        public override bool Equals(object obj) => obj is Scene other && other.Data == Data;

        public override int GetHashCode() => Data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> s_buildSettings = new List<SceneData>();
        private static SceneData s_pending;

        internal static readonly SceneData DontDestroyOnLoadScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };

        internal static SceneData ActiveSceneData = NewUntitled();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        private static SceneData NewUntitled() => new SceneData { Name = "Untitled", Path = "", BuildIndex = -1, Loaded = true };

        /// <summary>Adds a scene to the build settings (build index = order of registration); <paramref name="build"/> makes its objects.</summary>
        public static void RegisterScene(string path, Action build) =>
            s_buildSettings.Add(new SceneData { Path = path, Name = System.IO.Path.GetFileNameWithoutExtension(path), BuildIndex = s_buildSettings.Count, Build = build });

        internal static int BuildIndexOf(string path) => s_buildSettings.FindIndex(s => s.Path == path);

        public static Scene GetActiveScene() => new Scene(ActiveSceneData);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_buildSettings.Count)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it is not in the build settings");
                return;
            }
            s_pending = s_buildSettings[sceneBuildIndex];
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneData scene = s_buildSettings.FirstOrDefault(s => s.Name == sceneName || s.Path == sceneName);
            if (scene == null)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            s_pending = scene;
        }

        /// <summary>Loads the requested scene now (the frame loop calls it at the start of each frame).</summary>
        public static void ProcessPendingLoad()
        {
            SceneData registered = s_pending;
            if (registered == null)
            {
                return;
            }
            s_pending = null;
            SceneData old = ActiveSceneData;
            foreach (GameObject root in new Scene(old).GetRootGameObjects())
            {
                EngineRuntime.DestroyNow(root);
            }
            old.Loaded = false;
            sceneUnloaded?.Invoke(new Scene(old));
            ActiveSceneData = new SceneData { Name = registered.Name, Path = registered.Path, BuildIndex = registered.BuildIndex, Build = registered.Build, Loaded = true };
            using (EngineRuntime.BeginBuild())
            {
                registered.Build?.Invoke();
            }
            try
            {
                sceneLoaded?.Invoke(new Scene(ActiveSceneData), LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                EngineRuntime.Report(e);
            }
        }

        internal static void Reset()
        {
            s_buildSettings.Clear();
            s_pending = null;
            ActiveSceneData = NewUntitled();
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.BuildIndexOf(scenePath);
    }
}
