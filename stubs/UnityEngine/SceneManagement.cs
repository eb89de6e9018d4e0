// Plain stand-in for the Unity engine (UnityEngine.SceneManagement): the active scene and loading another one at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Host.activeScene, buildIndex = Host.BuildIndex(Host.activeScene) };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.RequestScene(sceneName);
        }
    }
}
