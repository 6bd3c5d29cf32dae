// Stand-in for the Unity engine's scene loading: an async load whose progress rises over frames and holds at 0.9 until activation is allowed; activation swaps the scene's roots for a blank scene.
namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static AsyncOperation s_Loading;

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Begin(); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Begin(); }

        static AsyncOperation Begin()
        {
            s_Loading = new AsyncOperation();
            return s_Loading;
        }

        /// <summary>Once a frame: progress +0.3 up to 0.9; then, when allowed, the scene's roots (not DontDestroyOnLoad ones) go and the blank scene is active.</summary>
        internal static void Tick()
        {
            AsyncOperation op = s_Loading;
            if (op == null) return;
            if (op.progress < 0.9f)
            {
                op.progress = System.Math.Min(0.9f, op.progress + 0.3f);
                return;
            }
            if (!op.allowSceneActivation) return;
            s_Loading = null;
            StubEngine.ClearScene();
            op.progress = 1f;
            op.isDone = true;
        }
    }
}
