// Stand-in for UnityEngine.SceneManagement: scene loads and unloads by name, carried out at the
// start of the next frame with the builders the host registered (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestLoad(sceneName, mode); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Engine.RequestUnload(sceneName); }
    }
}
