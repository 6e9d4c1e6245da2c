// Stand-in for UnityEngine.SceneManagement (Unity engine): SceneManager, Scene, LoadSceneMode; UnityEngine.Events.UnityAction.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    // Scenes are the host's builders (Engine.Scenes), in build order.
    public static class SceneManager
    {
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // Outside a frame the load happens at once; during one, at its end.
        public static void LoadScene(string sceneName)
        {
            // As Unity, a scene not in the build is refused and nothing unloads.
            if (!Engine.Scenes.ContainsKey(sceneName)) Debug.LogError($"Scene '{sceneName}' couldn't be loaded.");
            else if (Engine.inFrame) Engine.pendingScene = sceneName;
            else Load(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.Scenes.Keys.ElementAt(sceneBuildIndex));

        internal static void Load(string name)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.destroyed && !go.asset && !go.keep && go.transform.parent == null) Engine.DestroyNow(go);
            active = new Scene { name = name, buildIndex = Engine.Scenes.Keys.ToList().IndexOf(name) };
            Engine.Build(Engine.Scenes[name]);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            Engine.BroadcastLevelLoaded(active.buildIndex);
        }

        internal static void Reset()
        {
            active = default;
            sceneLoaded = null;
        }
    }
}
