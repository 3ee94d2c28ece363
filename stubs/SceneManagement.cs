// Stand-in for UnityEngine.SceneManagement: scenes by build index, loaded at the end of the frame by
// the host's builders (Engine.scenes).
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(int buildIndex, string name)
        {
            this.buildIndex = buildIndex;
            this.name = name;
        }

        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => SceneAt(Engine.active_scene);

        /// <summary>
        /// Happens at the end of the current frame; an index outside the build logs an error and
        /// keeps the current scene.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings.");
                return;
            }
            Engine.pending_scene = sceneBuildIndex;
        }

        internal static Scene SceneAt(int index)
        {
            return new Scene(index, index >= 0 && index < Engine.scenes.Count ? Engine.scenes[index].name : "");
        }

        internal static void RaiseChanged(Scene old_scene, Scene new_scene)
        {
            foreach (Action<Scene, Scene> handler in activeSceneChanged?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(old_scene, new_scene);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        internal static void Clear()
        {
            activeSceneChanged = null;
        }
    }
}
