/*
 * At start, makes sure a Messenger service exists, replaces any registered rating-request manager
 * with a new CIGRatingRequestManager bound to this object, then repeatedly tells that manager an
 * interesting event happened.
 */
using IXBERO.Core;
using IXBEROEngine;
using UnityEngine;

public class RequestRatingTriggerer : MonoBehaviour
{
	[SerializeField]
	private int invokeInterval;

	private void Start()
	{
		if (!ServiceLocator.WasRegistered<Messenger>())
		{
			ServiceLocator.RegistorServiceObject(new Messenger());
		}
		Messenger messenger = ServiceLocator.Find<Messenger>();

		if (ServiceLocator.WasRegistered<IRatingRequestManager>())
		{
			ServiceLocator.UnregisterServiceObject<IRatingRequestManager>();
		}
		ServiceLocator.RegistorServiceObject<IRatingRequestManager>(new CIGRatingRequestManager(this, Singleton<MultiplatformManager>.Instance.NativeBindings, messenger));

		// The first call comes after invokeInterval seconds and then repeats every invokeInterval
		// seconds; InvokeRepeating finds TryRate by its name string.
		InvokeRepeating ("TryRate", invokeInterval, invokeInterval);
	}

	private void TryRate()
	{
		ServiceLocator.Find<IRatingRequestManager>().NotifyInterestingEvent();
	}
}
