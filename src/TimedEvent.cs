/*
 * Base asset for a seasonal event, edited in the inspector. It holds the loading texture, UI
 * sprites, the event's building and decoration prefabs, spawn time ranges for collectables and a
 * moving object, click-based reward settings and localization keys. Subclasses supply the start
 * and end times and the test for whether a date is active. Initialize must be called before
 * GetDecorationOverride, because it builds the lookup from decoration name to override prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TimedEvent : ScriptableObject
{
    [SerializeField]
    [Tooltip("The events priority, if there are there's more than 1 event active at the same time the highest priority will be picked.")]
    private int _priority;
    [SerializeField]
    [Header("Sprites")]
    private Texture _loadingScreen;
    [SerializeField]
    private UIAtlas _uiAtlas;
    [SerializeField]
    private string _buttonSprite;
    [SerializeField]
    private string _giftIconSprite;
    [SerializeField]
    [Header("Prefabs")]
    private CIGCommunityBuilding[] _communityBuildings;
    [SerializeField]
    private CIGResidentialBuilding[] _residentialBuildings;
    [SerializeField]
    private CIGCommercialBuilding[] _commercialBuildings;
    [SerializeField]
    private CIGDecoration[] _decorationOverrides;
    [SerializeField]
    private TimedEventMovingObject _movingObject;
    /// <summary>
    /// Each Min and Max pair is read as a range, but nothing in this class checks that Min does not
    /// exceed Max.
    /// </summary>
    [SerializeField]
    [Header("Balance values")]
    private float _collectableMinSpawnTimeSeconds;
    [SerializeField]
    private float _collectableMaxSpawnTimeSeconds;
    [SerializeField]
    private float _movingObjectMinSpawnTimeSeconds;
    [SerializeField]
    private float _movingObjectMaxSpawnTimeSeconds;
    /// <summary>
    /// A second moving-object range, exposed through the properties ending in InSeconds.
    /// </summary>
    [SerializeField]
    private float _movingObjectMaxLevelReachedMinSpawnTimeSeconds;
    [SerializeField]
    private float _movingObjectMaxLevelReachedMaxSpawnTimeSeconds;
    /// <summary>
    /// The getters return these arrays themselves, not copies, so a caller that writes into them
    /// changes the asset's data.
    /// </summary>
    [SerializeField]
    private int[] _rewardClicks;
    [SerializeField]
    private int[] _rewards;
    [SerializeField]
    private int _rewardsBuildingClicks;
    [SerializeField]
    private string _rewardsBuilding;
    [SerializeField]
    private string _nameLocalizationKey;
    [SerializeField]
    private string _collectableLocalizationKey;

    /// <summary>
    /// Not serialized, so the flag starts false again whenever the asset is loaded, and Initialize
    /// rebuilds the lookup.
    /// </summary>
    [NonSerialized]
    private bool _intialized;

    /// <summary>
    /// Filled only by Initialize and keyed by each override object's name.
    /// </summary>
    Dictionary<string, CIGDecoration> _decorationOverrideDict = new Dictionary<string, CIGDecoration>();

    public bool Initialized
    {
        get { return _intialized; }
    }

    public abstract DateTime StartTime { get; }
    public abstract DateTime EndTime { get; }
	public int Priority { get { return _priority; } }
	public Texture LoadingScreen { get { return _loadingScreen; } }
    public CIGCommunityBuilding[] CommunityBuildings { get { return _communityBuildings; } }
    public CIGResidentialBuilding[] ResidentialBuildings { get { return _residentialBuildings; } }
    public CIGCommercialBuilding[] CommercialBuildings { get { return _commercialBuildings; } }
    public TimedEventMovingObject MovingObject { get { return _movingObject; } }
    public float CollectableMinSpawnTimeSeconds { get { return _collectableMinSpawnTimeSeconds; } }
    public float CollectableMaxSpawnTimeSeconds { get { return _collectableMaxSpawnTimeSeconds; } }
    public float MovingObjectMinSpawnTimeSeconds { get { return _movingObjectMinSpawnTimeSeconds; } }
    public float MovingObjectMaxSpawnTimeSeconds { get { return _movingObjectMaxSpawnTimeSeconds; } }
    public float MovingObjectMaxLevelReachedMinSpawnTimeInSeconds { get { return _movingObjectMaxLevelReachedMinSpawnTimeSeconds; } }
    public float MovingObjectMaxLevelReachedMaxSpawnTimeInSeconds { get { return _movingObjectMaxLevelReachedMaxSpawnTimeSeconds; } }
    public int[] RewardClicks { get { return _rewardClicks; } }
    public int[] Rewards { get { return _rewards; } }
    public string RewardsBuilding { get { return _rewardsBuilding; } }
    public int RewardsBuildingClicks { get { return _rewardsBuildingClicks; } }
    /// <summary>
    /// Both names are looked up through Localization on every read, so they follow the current
    /// language.
    /// </summary>
    public string EventName { get { return Localization.Get(_nameLocalizationKey); } }
    public string CollectableName { get { return Localization.Get(_collectableLocalizationKey); } }
    public abstract bool ActiveAtDateTime(DateTime date);
    public UIAtlas UIAtlas { get { return _uiAtlas; } }
    public string ButtonSprite { get { return _buttonSprite; } }
    public string GiftIconSprite { get { return _giftIconSprite; } }

    /// <summary>
    /// Repeated calls return early, so overrides are never added twice. Two overrides with the same
    /// object name make Dictionary.Add throw before the flag is set.
    /// </summary>
    public virtual void Initialize()
    {
        if (_intialized)
        {
            return;
        }
       
        foreach (var d in _decorationOverrides)
        {
            _decorationOverrideDict.Add(d.name, d);
        }
        _intialized = true;
    }

    /// <summary>
    /// Returns null when no override has that name, which includes every call made before
    /// Initialize.
    /// </summary>
    public CIGDecoration GetDecorationOverride(string id)
    {
        CIGDecoration ret;
        _decorationOverrideDict.TryGetValue(id, out ret);
        return ret;
    }
}
