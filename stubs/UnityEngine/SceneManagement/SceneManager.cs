// Stand-in for UnityEngine.SceneManagement's SceneManager (Unity engine): loading a scene destroys what is not
// DontDestroyOnLoad and runs the builder registered with Engine.RegisterScene. Inside a frame the load happens at
// the frame's end; LoadSceneAsync's operation is done once it has.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.LoadScene(sceneName, op);
            return op;
        }
    }
}
