// A plain stand-in for the Unity engine's UI parts (data alone, drawn nowhere) and scene manager.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Color color;
    }

    public class Image : Component
    {
    }

    public class Toggle : Component
    {
        public bool isOn;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    // LoadScene takes effect at the frame's end, in PlayerLoop.Frame.
    public static class SceneManager
    {
        internal static Scene active;
        internal static string pending;

        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => active;
    }
}
