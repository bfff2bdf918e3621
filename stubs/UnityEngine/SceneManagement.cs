// Stand-in for Unity's scene management: what a scene holds is built by the host's builder for that name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string s_Active = string.Empty;
        internal static string s_Pending;

        public static Scene GetActiveScene() { return new Scene { name = s_Active }; }

        // As in Unity, the scene is loaded at the end of the frame.
        public static void LoadScene(string sceneName) { s_Pending = sceneName; }
    }
}
