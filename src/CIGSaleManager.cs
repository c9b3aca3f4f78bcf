/*
 * Builds a Sale from the web service's sale_type and sale_end on Start and after each pull
 * request. A realtime one-second loop replaces an expired sale with an empty one. SetSale swaps in
 * the new Sale and raises SaleChanged with the old and new objects only when a flag or the
 * expiration differs.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// The sale the server's pull answer names (sale_type: private, gold, cash, expansions; sale_end:
/// UTC time). The sale ends at its expiration.
/// </summary>
public class CIGSaleManager : SingletonMonobehaviour<CIGSaleManager>
{
	public class Sale
	{
		public bool Private;
		public bool Gold;
		public bool Cash;
		public bool Expansions;
		/// <summary>
		/// MaxValue means the sale has no end, and the expiration loop skips such sales.
		/// </summary>
		public DateTime Expiration = DateTime.MaxValue;

		public bool HasSale
		{
			get { return (Private || Gold || Cash || Expansions) && Expiration > DateTime.UtcNow; }
		}
	}

	public delegate void SaleChangedHandler(Sale oldSale, Sale newSale);
	public event SaleChangedHandler SaleChanged;

	private Sale _currentSale = new Sale();

	#region Public API

	public Sale CurrentSale
	{
		get { return _currentSale; }
	}

	#endregion

	private void Start()
	{
		CIGWebService.Instance.PullRequestCompleted += OnPullRequestCompleted;
		OnPullRequestCompleted();
		StartCoroutine(ExpirationLoop());
	}

	protected override void OnDestroy()
	{
		if (CIGWebService.IsAvailable)
		{
			CIGWebService.Instance.PullRequestCompleted -= OnPullRequestCompleted;
		}
		base.OnDestroy();
	}

	private void OnPullRequestCompleted()
	{
		Sale sale = new Sale();
		string type = CIGWebService.Instance.GetApiProperty("sale_type") ?? string.Empty;
		DateTime end;
		// sale_end is read as UTC. A missing, unparsable or past end leaves every flag false.
		if (DateTime.TryParse(CIGWebService.Instance.GetApiProperty("sale_end"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out end) && end > DateTime.UtcNow)
		{
			// sale_type is a comma list with case and spaces ignored: " Gold, CASH" sets Gold and
			// Cash. Unknown words are skipped.
			foreach (string part in type.Split(','))
			{
				string t = part.Trim().ToLowerInvariant();
				sale.Private |= t == "private";
				sale.Gold |= t == "gold";
				sale.Cash |= t == "cash";
				sale.Expansions |= t == "expansions";
			}
			// The expiration is set only when some flag is on, so a list of unknown words keeps
			// MaxValue and compares equal to an empty Sale.
			if (sale.Private || sale.Gold || sale.Cash || sale.Expansions)
			{
				sale.Expiration = end;
			}
		}
		SetSale(sale);
	}

	private IEnumerator ExpirationLoop()
	{
		while (true)
		{
			yield return new WaitForSecondsRealtime(1f);
			if (_currentSale.Expiration != DateTime.MaxValue && !_currentSale.HasSale)
			{
				SetSale(new Sale());
			}
		}
	}

	private void SetSale(Sale sale)
	{
		// The expiration is compared too, so a new end time for the same kinds of sale still fires
		// SaleChanged.
		if (sale.Private == _currentSale.Private && sale.Gold == _currentSale.Gold && sale.Cash == _currentSale.Cash
			&& sale.Expansions == _currentSale.Expansions && sale.Expiration == _currentSale.Expiration)
		{
			return;
		}
		Sale oldSale = _currentSale;
		_currentSale = sale;
		FireSaleChanged(oldSale, sale);
	}

	private void FireSaleChanged(Sale oldSale, Sale newSale)
	{
		if (SaleChanged != null)
		{
			SaleChanged(oldSale, newSale);
		}
	}
}
