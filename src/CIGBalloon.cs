/*
 * Defines the speech balloons that appear over vehicles on missions: a serializable base class and
 * one subclass per reward kind. Start must run first; it stores the feedback manager, looks up the
 * island's achievement manager and game stats, and each subclass then sets its balloon type.
 * IsAvailable decides whether a kind may be offered. OnIconClicked grants the reward, shows a
 * floating pling at the vehicle, and calls the base method last to end the mission through the
 * feedback manager. While the citizen-gift achievement is active, only gift balloons pass their
 * check, and diamond balloons also wait for their own timer.
 */
using System;
using System.Collections;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// Base balloon: its click ends the mission without granting a reward, and it is available whenever
/// gifts are not active.
/// </summary>
[Serializable]
public class CIGSpeechBalloon
{
    /// <summary>
    /// Set in the inspector and exposed read-only through BalloonSpriteName.
    /// </summary>
    [SerializeField]
    protected string _spriteName;

    public string BalloonSpriteName
    {
        get { return _spriteName; }
    }

    /// <summary>
    /// Each subclass's Start assigns this, so MissionType holds the enum default until Start has
    /// run.
    /// </summary>
    protected CIGEnums.SpeechBaloonType _type;

    public CIGEnums.SpeechBaloonType MissionType
    {
        get { return _type; }
    }

    /// <summary>
    /// These references are filled by Start, but IsAvailable can fill the island and achievement
    /// manager on its own if it is read earlier.
    /// </summary>
    protected CIGFeedbackManager _feedbackManager;
    protected CIGAchievementManager _achievementManager;
    protected IsometricIsland _island;
    protected CIGGameStats _stats;

    /// <summary>
    /// Finds missing references lazily because this can be read before Start. It returns false
    /// while CitizenGifts is active, which leaves that time to gift balloons, and true otherwise,
    /// including when the island has no achievement manager.
    /// </summary>
    public virtual bool IsAvailable
    {
        get
        {
            if (_island == null)
            {
                // The leading slash makes Find match only a root object named Island; if there is
                // none, GetComponent is called on null and throws.
                _island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
            }

            if (_achievementManager == null)
            {
                _achievementManager = _island.GetComponent<CIGAchievementManager>();
            }

            if (_achievementManager != null && _achievementManager.CitizenGifts.IsActive)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Must run before OnIconClicked, which needs _feedbackManager.
    /// </summary>
    public virtual void Start(CIGFeedbackManager fbm)
    {
        _feedbackManager = fbm;

        _island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
        _achievementManager = _island.GetComponent<CIGAchievementManager>();
        _stats = CIGGameStats.Instance;
    }

    /// <summary>
    /// Subclasses grant their reward first and call this last, so the mission ends only after the
    /// payout.
    /// </summary>
    public virtual void OnIconClicked(CIGFeedbackManager.VehicleWithMission mission)
    {
        _feedbackManager.EndMission(mission);
    }

    /// <summary>
    /// Returns the unlockLevel of the named building's prefab, or -1 when the building or its
    /// CIGBuilding component is not found.
    /// </summary>
    protected int GetUnlockLevel(string building)
    {
        GameObject b = BuildingManager.Instance.GetBuilding(building, true);
        if (b != null)
        {
            CIGBuilding cb = b.GetComponent<CIGBuilding>();
            if (cb != null)
            {
                return cb.unlockLevel;
            }
        }
        return -1;
    }
}

/// <summary>
/// Smile balloon: it is worth one citizen smile and is offered only when the city is happy enough.
/// </summary>
[Serializable]
public class CIGSmileBalloon : CIGSpeechBalloon
{
    public override void Start(CIGFeedbackManager feedbackManager)
    {
        base.Start(feedbackManager);

        _type = CIGEnums.SpeechBaloonType.Smile;
    }

    public override bool IsAvailable
    {
        get
        {
            // Keeps the base rule that ordinary balloons are not offered while gifts are active.
            if (base.IsAvailable == false)
            {
                return false;
            }
            CIGGameState gs = GameState.InstanceAs<CIGGameState>();

            // No smiles during the first minute of a session.
            if (gs.MinutesPlayedInThisSession < 1)
            {
                return false;
            }

            // Happiness must reach 105% of Housing; with Housing 200 the limit is 200*105/100f =
            // 210.0, so a happiness of 209 returns false.
            if (gs.Happiness < gs.Housing * 105 / 100f)
            {
                return false;
            }

            return true;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        // Adds one to the CitizenSmiles achievement and shows the matching "1" pling before ending
        // the mission.
        _achievementManager.CitizenSmiles.Add(1); // 1 smiley :-)
        IconManager.Instance.Show(CIGEnums.PlingType.Smiley, "1", vehicleWithMission.Vehicle.transform.position);
        base.OnIconClicked(vehicleWithMission);
    }
}

/// <summary>
/// XP balloon: it uses the base availability rule and pays an amount that grows with the player
/// level.
/// </summary>
[Serializable]
public class CIGXPBalloon : CIGSpeechBalloon
{
    public override void Start(CIGFeedbackManager feedbackManager)
    {
        base.Start(feedbackManager);

        _type = CIGEnums.SpeechBaloonType.XP;
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        int xpLevel = (GameState.InstanceAs<CIGGameState>().Level);

        // The multiplier is level/10 in integer division, clamped to at least 1, and the int Range
        // excludes its maximum. At level 25 the multiplier is 2, giving 4 to 9 XP; at level 9 it
        // is 1, giving 2 to 4 XP.
        int xpAmount = UnityEngine.Random.Range(2 * Mathf.Max(1, (xpLevel / 10)),
                                                5 * Mathf.Max(1, (xpLevel / 10)));

        Currencies amount = new Currencies("XP", xpAmount);

        GameState.InstanceAs<CIGGameState>().EarnCurrencies(amount);

        // The pling text is formatted from the value read back out of the Currencies object, not
        // from xpAmount directly.
        string xp = Formatter.GameCurrency(amount.GetValue("XP"), 0);

        IconManager.Instance.Show(CIGEnums.PlingType.XP, xp, vehicleWithMission.Vehicle.transform.position);

        base.OnIconClicked(vehicleWithMission);
    }
}

[Serializable]
public class CIGGiftBalloon : CIGSpeechBalloon
{
    public override void Start(CIGFeedbackManager feedbackManager)
    {
        base.Start(feedbackManager);

        _type = CIGEnums.SpeechBaloonType.Gift;
    }

    public override bool IsAvailable
    {
        get
        {
            // Deliberately skips base.IsAvailable, because the base check returns false exactly
            // when gifts are active. The achievement manager is looked up here as well because
            // IsAvailable can be read before Start has run.
            if (_achievementManager == null)
            {
                _achievementManager = GameObject.Find("/Island").GetComponent<CIGAchievementManager>();
            }
            return _achievementManager.CitizenGifts.IsActive == true;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        // Counts one gift toward the CitizenGifts achievement.
        _achievementManager.CitizenGifts.Add(1); // 1 gift :)
        IconManager.Instance.Show(CIGEnums.PlingType.Gift, "1", vehicleWithMission.Vehicle.transform.position);
        base.OnIconClicked(vehicleWithMission);
    }
}

[Serializable]
public class CIGCashBalloon : CIGSpeechBalloon
{
    public override void Start(CIGFeedbackManager feedbackManager)
    {
        base.Start(feedbackManager);

        _type = CIGEnums.SpeechBaloonType.Cash;
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        int level = (GameState.InstanceAs<CIGGameState>().Level);

        // Same scaling as XP at ten times the size: at level 35 the multiplier is 3, giving 60 to
        // 149 cash, because the int Range excludes its maximum.
        int cashAmount = UnityEngine.Random.Range(20 * Mathf.Max(1, (level / 10)),
                                                  50 * Mathf.Max(1, (level / 10)));

        Currencies cash = new Currencies("Cash", cashAmount);

        GameState.InstanceAs<CIGGameState>().EarnCurrencies(cash);

        string cashStr = Formatter.GameCurrency(cash.GetValue("Cash"), 0);

        IconManager.Instance.Show(CIGEnums.PlingType.Cash_Green, cashStr, vehicleWithMission.Vehicle.transform.position);

        base.OnIconClicked(vehicleWithMission);
    }
}

/// <summary>
/// Diamond balloon: it pays one Gold and may only be offered after its timer has raised
/// CanShowDiamond.
/// </summary>
[Serializable]
public class CIGDiamondBalloon : CIGSpeechBalloon
{
    /// <summary>
    /// Wait bounds in the same units as Timing.time: a random wait from 120 to 420 after a diamond
    /// was used, or a fixed 60 otherwise.
    /// </summary>
    private const int DiamondBalloonCountdownMin = 60 * 2;
    private const int DiamondBalloonCountdownMax = 60 * 7;
    private const int DiamondBalloonCountdownLowered = 60 * 1;

    public override void Start(CIGFeedbackManager fbm)
    {
        base.Start(fbm);

        _type = CIGEnums.SpeechBaloonType.Diamond;
    }

    /// <summary>
    /// False by default, so no diamond balloon shows until a StartTimer wait completes or a caller
    /// sets it. A click clears it again.
    /// </summary>
    public bool CanShowDiamond
    {
        get;
        set;
    }

    public override bool IsAvailable
    {
        // The timer flag and the base gift rule must both allow it.
        get { return CanShowDiamond && base.IsAvailable; }
    }

    /// <summary>
    /// The flag is cleared before the mission ends, so the same diamond cannot be offered twice; a
    /// new StartTimer call is needed to raise it again.
    /// </summary>
    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        Currencies diamonds = new Currencies("Gold", 1);

        GameState.InstanceAs<CIGGameState>().EarnCurrencies(diamonds);
        string diamondStr = Formatter.GameCurrency(diamonds.GetValue("Gold"), 0);
        IconManager.Instance.Show(CIGEnums.PlingType.Gold, diamondStr, vehicleWithMission.Vehicle.transform.position);

        _feedbackManager.OnDiamondBalloonClicked();

        CanShowDiamond = false;

        base.OnIconClicked(vehicleWithMission);
    }

    public void StartTimer(bool wasUsed)
    {
        // With wasUsed true the wait is Range(120, 420), an int from 120 to 419; with false it is
        // always 60.
        int timeToWait = wasUsed ? UnityEngine.Random.Range(DiamondBalloonCountdownMin, DiamondBalloonCountdownMax) : DiamondBalloonCountdownLowered;
        // Each call starts its own routine, and nothing here stops an earlier one, so overlapping
        // calls can each raise the flag.
        Scheduler.Instance.StartRoutine(WaitToShowDiamond(timeToWait));
    }

    /// <summary>
    /// Yields the absolute target time, taken as Timing.time plus the wait at the moment the
    /// routine runs; once the scheduler resumes it, the flag is raised.
    /// </summary>
    IEnumerator WaitToShowDiamond(int timeToWait)
    {
        yield return Timing.time + timeToWait;

        CanShowDiamond = true;
    }
}
