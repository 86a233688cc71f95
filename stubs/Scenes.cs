// Stand-in for Unity's scene management (UnityEngine.SceneManagement), written for this project:
// not Unity's code. A load destroys every object not kept by DontDestroyOnLoad.
using System;

namespace UnityEngine.SceneManagement
{
    public readonly struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }

        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Raised after the new scene's Awake and OnEnable.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        public static Scene GetActiveScene() => Engine.activeScene;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = Engine.scenes.FindIndex(s => s.name == sceneName);

        /// <summary>Null for an index outside the build list.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Count) return null;
            var operation = new AsyncOperation(sceneBuildIndex);
            Engine.loading.Add(operation);
            return operation;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Progress stops at 0.9 until allowSceneActivation; the scene loads at the end of that frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly int sceneIndex;
        internal AsyncOperation(int sceneIndex) => this.sceneIndex = sceneIndex;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
