// Stand-in for the Unity engine's scene loading: an async load whose progress rises over frames and holds at 0.9 until activation is allowed; activation swaps the scene's roots for a blank scene.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "Boot", buildIndex = 0 };
        static AsyncOperation s_Loading;
        static Scene s_Next;

        public static Scene GetActiveScene() { return s_Active; }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Begin(new Scene { name = sceneName, buildIndex = -1 }); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Begin(new Scene { name = "Scene" + sceneBuildIndex, buildIndex = sceneBuildIndex }); }

        static AsyncOperation Begin(Scene scene)
        {
            s_Next = scene;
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
            s_Active = s_Next;
            op.progress = 1f;
            op.isDone = true;
        }
    }
}
