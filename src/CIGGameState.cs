using System;
using System.Linq;
using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// The city's numbers, kept in Game storage through GameState: the balance (Cash, Gold, XP), the
/// level from XP, and what the placed buildings add up to (rebuilt by the buildings on each start).
/// </summary>
public class CIGGameState : GameState
{
	[Serializable]
	public class LevelEntry
	{
		public long XP;
		public Currencies Reward = Currencies.Zero;

		public LevelEntry(long xp, Currencies reward)
		{
			XP = xp;
			Reward = reward;
		}
	}

	/// <summary>
	/// Levels[i].XP is the XP needed for level i + 1 (Levels[0].XP = 0) and Levels[i].Reward what
	/// reaching it gives. Past the table each level needs 10% more XP than the one before.
	/// </summary>
	public LevelEntry[] Levels = new LevelEntry[] { new LevelEntry(0, Currencies.Zero) };
	public decimal startCash = 5000;
	public decimal startGold = 10;

	private static readonly string[] CityKeys = { "Population", "Housing", "Employees", "Jobs", "Happiness", "Power" };

	private float _sessionStart;

	#region Public API
	public Currencies Balance
	{
		get { return GetValue<Currencies>("Balance", Currencies.Zero); }
	}

	public int Level
	{
		get { return GetInt("Level"); }
	}

	public bool ReachedMaxLevel
	{
		get { return Level >= Levels.Length; }
	}

	public float PreviousGeneratedLevelXP
	{
		get
		{
			decimal levelXP, nextLevelXP;
			ComputeLevel(Balance.GetValue("XP"), out levelXP, out nextLevelXP);
			return (float)levelXP;
		}
	}

	public float CurrentGeneratedLevelXP
	{
		get
		{
			decimal levelXP, nextLevelXP;
			ComputeLevel(Balance.GetValue("XP"), out levelXP, out nextLevelXP);
			return (float)nextLevelXP;
		}
	}

	public int Population { get { return GetInt("Population"); } }
	public int Housing { get { return GetInt("Housing"); } }
	public int Employees { get { return GetInt("Employees"); } }
	public int Jobs { get { return GetInt("Jobs"); } }
	public int Happiness { get { return GetInt("Happiness"); } }
	public int Power { get { return GetInt("Power"); } }

	public int MinutesPlayedInThisSession
	{
		get { return (int)((Time.time - _sessionStart) / 60f); }
	}

	public void AddHappiness(int amount) { Add("Happiness", amount); }
	public void AddHousing(int amount) { Add("Housing", amount); }
	public void AddPower(int amount) { Add("Power", amount); }

	public void AddPopulation(int amount)
	{
		Add("Population", amount);
		UpdateEmployees();
	}

	public void AddJobs(int amount)
	{
		Add("Jobs", amount);
		UpdateEmployees();
	}

	public void EarnCurrencies(Currencies currencies)
	{
		SetValue("Balance", Balance + currencies);
		if (currencies.ContainsPositive("XP"))
		{
			UpdateLevel();
		}
	}

	public void GiveCurrencies(Currencies currencies)
	{
		EarnCurrencies(currencies);
	}

	/// <summary>
	/// Pays price when the balance holds it, else lets the player make up the difference in
	/// MoreCashGoldPopupState. callback(true, spent) after paying, callback(false, null) otherwise.
	/// </summary>
	public void SpendCurrencies(Currencies price, bool enableGoldAsAlternativeForCash, Action<bool, Currencies> callback)
	{
		if (Balance.MissingCurrencies(price).Any())
		{
			SingletonMonobehaviour<MoreCashGoldPopupState>.Instance.ShowPopup(price, enableGoldAsAlternativeForCash, callback ?? ((ok, spent) => { }));
			return;
		}
		SetValue("Balance", Balance - price);
		if (callback != null)
		{
			callback(true, price);
		}
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
		if (!_isValidNewInstance)
		{
			return;
		}
		_sessionStart = Time.time;
		if (GetValue("Balance") == null)
		{
			SetValue("Balance", new Currencies("Cash", startCash) + new Currencies("Gold", startGold));
			SetValue("Level", 1);
		}
		// The buildings add their share again when the island loads.
		foreach (string key in CityKeys)
		{
			SetValue(key, 0);
		}
	}

	/// <summary>
	/// Employees are the people that have a job; the achievements count the highest numbers.
	/// </summary>
	private void UpdateEmployees()
	{
		SetValue("Employees", Math.Min(Population, Jobs));
		CIGAchievementManager achievements = GetComponent<CIGAchievementManager>();
		if (achievements != null && Population > achievements.Population.Value)
		{
			achievements.Population.Value = Population;
		}
		if (achievements != null && Employees > achievements.Employees.Value)
		{
			achievements.Employees.Value = Employees;
		}
	}

	private int GetInt(string key)
	{
		return Convert.ToInt32(GetValue(key, 0));
	}

	private void Add(string key, int amount)
	{
		SetValue(key, GetInt(key) + amount);
	}

	/// <summary>
	/// The level that xp reaches, with the XP of that level and of the next one.
	/// </summary>
	private int ComputeLevel(decimal xp, out decimal levelXP, out decimal nextLevelXP)
	{
		int level = 1;
		while (level < Levels.Length && xp >= Levels[level].XP)
		{
			level++;
		}
		levelXP = Levels[level - 1].XP;
		if (level < Levels.Length)
		{
			nextLevelXP = Levels[level].XP;
			return level;
		}
		decimal gap = Levels.Length > 1 ? levelXP - Levels[Levels.Length - 2].XP : 100;
		nextLevelXP = levelXP + Math.Ceiling(gap * 1.1m);
		while (xp >= nextLevelXP)
		{
			level++;
			gap = nextLevelXP - levelXP;
			levelXP = nextLevelXP;
			nextLevelXP = levelXP + Math.Ceiling(gap * 1.1m);
		}
		return level;
	}

	/// <summary>
	/// Each level reached gives its reward and shows the level-up popup.
	/// </summary>
	private void UpdateLevel()
	{
		decimal levelXP, nextLevelXP;
		int level = ComputeLevel(Balance.GetValue("XP"), out levelXP, out nextLevelXP);
		int oldLevel = Level;
		if (level <= oldLevel)
		{
			return;
		}
		SetValue("Level", level);
		for (int reached = oldLevel + 1; reached <= level; reached++)
		{
			int newLevel = reached;
			Currencies reward = Levels[Math.Min(newLevel, Levels.Length) - 1].Reward;
			EarnCurrencies(reward);
			SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<LevelUpPopupState>(state => ((LevelUpPopupState)state).UpdateElements(newLevel, reward));
		}
	}
}
