using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// Keeps the frame rate low, unless a view that scrolls asks for full speed.
/// </summary>
public class FPSLimiter : SingletonMonobehaviour<FPSLimiter>
{
	[SerializeField]
	private int _limitedFrameRate = 30;

	[SerializeField]
	private int _unlimitedFrameRate = 60;

	private readonly HashSet<object> _unlimitedRequests = new HashSet<object>();

	#region Public API

	public void PushUnlimitedFPSRequest(object owner)
	{
		_unlimitedRequests.Add(owner);
		Apply();
	}

	public void PopUnlimitedFPSRequest(object owner)
	{
		_unlimitedRequests.Remove(owner);
		Apply();
	}

	#endregion

	private void Start()
	{
		Apply();
	}

	private void Apply()
	{
		Application.targetFrameRate = _unlimitedRequests.Count > 0 ? _unlimitedFrameRate : _limitedFrameRate;
	}
}
