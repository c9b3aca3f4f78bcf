using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using IXBERO.Core;

/// <summary>
/// Restarts the session through the loading screen when the game resumes after a long pause,
/// unless a critical process (a purchase) is running.
/// </summary>
public class CIGSessionRestarter : SingletonMonobehaviour<CIGSessionRestarter>
{
	private const string LoadingScreenScene = "LoadingScreen";

	[SerializeField]
	private double _restartAfterPauseSeconds = 600;

	private readonly HashSet<object> _criticalProcesses = new HashSet<object>();
	private DateTime _pausedAt = DateTime.MaxValue;

	#region Public API

	public void RegisterCriticalProcess(object process)
	{
		_criticalProcesses.Add(process);
	}

	public void UnregisterCriticalProcess(object process)
	{
		_criticalProcesses.Remove(process);
	}

	#endregion

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			_pausedAt = DateTime.UtcNow;
		}
		else
		{
			bool restart = _criticalProcesses.Count == 0 && (DateTime.UtcNow - _pausedAt).TotalSeconds >= _restartAfterPauseSeconds;
			_pausedAt = DateTime.MaxValue;
			if (restart)
			{
				SceneManager.LoadScene(LoadingScreenScene);
			}
		}
	}
}
