using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// Counts interesting events; after enough of them, while popups may open, asks the player once to
/// rate the game. Yes opens the game's store page.
/// </summary>
public class CIGRatingRequestManager : IRatingRequestManager
{
	private const string AskedKey = "RatingRequestAsked";
	private const string AppId = "YOUR_APP_BUNDLE_ID";
	private const int EventsBeforeAsking = 3;

	private readonly INativeBindings _nativeBindings;
	private int _interestingEvents;

	public CIGRatingRequestManager(MonoBehaviour owner, INativeBindings nativeBindings, Messenger messenger)
	{
		_nativeBindings = nativeBindings;
	}

	#region Public API

	public void NotifyInterestingEvent()
	{
		_interestingEvents++;
		if (Asked || _interestingEvents < EventsBeforeAsking || !PopupManager.IsAvailable || !PopupManager.Instance.PopupsMayOpen)
		{
			return;
		}
		Storage.Get(StorageLifecycle.Forever).Root[AskedKey] = true;
		PopupManager.Instance.ShowOkCancelPopup(string.Empty, Localization.Get("rate_title"), Localization.Get("rate_message"),
			() => _nativeBindings.OpenAppInStore(AppId), null);
	}

	#endregion

	private bool Asked
	{
		get { return Storage.Get(StorageLifecycle.Forever).Root.ContainsKey(AskedKey); }
	}
}
