/*
 * Represents a demolishable piece of island scenery. Awake caches its transform and finds the game
 * state and achievement manager on the "/Island" object. StartDemolishing sets a fixed demolish
 * time before calling the base class and counts one Remove_Rocks achievement step.
 * FinaliseDemolish pays random XP scaled by island level and shows a floating XP icon at the
 * object.
 */
using UnityEngine;

using IXBERO.Core;
using IXBEROEngine;

public class CIGScenery : Scenery 
{
	private CIGGameState gameState;
	private CIGAchievementManager achievements;

	private Transform cachedTransform;
		
	protected override void Awake()
	{
		base.Awake();

		cachedTransform = transform;

		// Awake needs a root object named "Island" that carries both components, because later
		// calls use them without null checks.
		GameObject island = GameObject.Find("/Island");
		gameState = island.GetComponent<CIGGameState>();
		achievements = island.GetComponent<CIGAchievementManager>();
	}

	#region IXBEROEngine.Scenery overrides

	public override void StartDemolishing()
	{
		// Set before base.StartDemolishing so the base class can read the new duration.
		demolishTime = getDemolishTime();
		
		base.StartDemolishing();

		achievements.Remove_Rocks.Add(1);
	}

	public Transform CachedTransform
	{
		get
		{
			return cachedTransform;
		}
	}
	#endregion

	public void FinaliseDemolish()
	{
		int amountXP = GetDemolishXP();
		gameState.EarnCurrencies( new Currencies("XP", amountXP) );
		SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.XP, amountXP.ToString(), CachedTransform.position);
	}

	public int getDemolishTime()
	{
		return 2;
	}

	public Currencies getDemolishCost()
	{
		// The cash cost grows by 500 per island level; at level 4 this is 2500 + 4*500 = 4500.
		return new Currencies("Cash", 2500 + (gameState.Level*500));
	}

	public int GetDemolishXP()
	{
		int islandLevel = gameState.Level;
		int xp = 0;

		// Unity's integer Random.Range excludes its upper bound, so at level 3 this yields 5 to 25
		// XP and at level 60 it yields 25 to 150.
		if( islandLevel < 10 )
		{
			xp = Random.Range(5, 26);
		}
		else if( islandLevel < 25 )
		{
			xp = Random.Range(10, 51);
		}
		else if( islandLevel < 50 )
		{
			xp = Random.Range(20, 101);
		}
		else
		{
			xp = Random.Range(25, 151);
		}

		return xp;
	}
}
