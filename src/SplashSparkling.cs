/*
 * Begins loading the LoadingScreen scene in the background as soon as the splash starts, but holds
 * back its activation until FinishedPlaying is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashSparkling : MonoBehaviour
{
    private AsyncOperation _loadingScreen;

    // Use this for initialization
    protected virtual void Start()
    {
		_loadingScreen = SceneManager.LoadSceneAsync("LoadingScreen");
		_loadingScreen.allowSceneActivation = false;
    }

    /// <summary>
    /// Start must have run first, or _loadingScreen is still null.
    /// </summary>
    public void FinishedPlaying()
    {
        _loadingScreen.allowSceneActivation = true;
    }
}
