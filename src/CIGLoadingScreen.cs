using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using IXBERO.Storage;

/// <summary>
/// Loads the saved game (or a fresh one after MarkNewGame) and then the Game scene.
/// </summary>
public class CIGLoadingScreen : MonoBehaviour
{
	private const string GameScene = "Game";

	private static bool _newGame;

	#region Public API

	/// <summary>
	/// The next load starts a new city; the player's settings and the forever data are kept.
	/// </summary>
	public static void MarkNewGame()
	{
		_newGame = true;
	}

	#endregion

	private void Start()
	{
		StartCoroutine(Load());
	}

	private IEnumerator Load()
	{
		CIGSettings.Instance.Language = CIGSettings.Instance.Language;
		if (_newGame)
		{
			_newGame = false;
			Storage.Get(StorageLifecycle.Game).Clear();
			Storage.SaveAll(false);
		}
		yield return null;
		SceneManager.LoadScene(GameScene);
	}
}
