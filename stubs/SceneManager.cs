// A plain stand-in for the Unity engine: the scenes in the build settings and their loading.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex { get; internal set; }
}

public static class SceneManager
{
    public static int sceneCountInBuildSettings => Engine.scenes.Length;

    public static Scene GetActiveScene() => new() { buildIndex = Engine.scene };

    public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
}
