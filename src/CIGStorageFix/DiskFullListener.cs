/*
 * Checks the storage layer every 10 seconds. As soon as it reports a full disk, it shows one OK
 * popup whose button quits the application, and then stops checking.
 */
using System.Collections;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using UnityEngine;

namespace CIGStorageFix
{
	public static class DiskFullListener
	{
		public static void Subscribe()
		{
			SingletonMonobehaviour<Scheduler>.Instance.StartRoutine(CheckIfPopupShouldBeShown());
		}

		private static IEnumerator CheckIfPopupShouldBeShown()
		{
			// One WaitForSeconds instance is reused on every pass.
			YieldInstruction waiter = new WaitForSeconds(10f);
			while (true)
			{
				yield return waiter;
				
				if (Storage.ShouldShowDiskFullWarning)
				{
					SingletonMonobehaviour<PopupManager>.Instance.ShowOkPopup(string.Empty,
						Localization.Get("disk_full_title"),
						Localization.Get("disk_full_msg"),
					          	Application.Quit);

					break;
				}
			}
		}
	}
}
