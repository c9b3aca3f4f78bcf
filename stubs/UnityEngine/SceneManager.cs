// Stand-in for the Unity engine: SceneManager (loads go through the builders registered with EngineRuntime)
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
	public static void LoadScene(string sceneName) => EngineRuntime.LoadScene(sceneName);
	public static AsyncOperation LoadSceneAsync(string sceneName) => EngineRuntime.LoadSceneAsync(sceneName);
}
