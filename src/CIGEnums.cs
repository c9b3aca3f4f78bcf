/// <summary>
/// The game's enums. Names are used as text too (achievement keys, IAP categories, shop title keys).
/// </summary>
public static class CIGEnums
{
    /// <summary>
    /// Members take the implicit numbers 0 to 4 in declaration order, so inserting one in the
    /// middle shifts the number of every member after it.
    /// </summary>
    public enum ShopType
    {
        shop_residential,
        shop_commercial,
        shop_community,
        shop_decorations,
        shop_currencies
    }

    /// <summary>
    /// Renaming a member here also changes the text its name yields wherever the name is used as a
    /// string, not only the identifier.
    /// </summary>
    public enum AchievementType
    {
        Buildings,
        Population,
        Employees,
        Expansions,
        CitizenGifts,
        CitizenSmiles,
        MinutesPlayed,
        Remove_Rocks,
        Speedups,
        Upgrades
    }

    public enum CIGSettingsType
    {
        Music,
        Sfx,
        Notifications,
        SpecialEvents
    }

    public enum CurrencyType
    {
        Cash,
        Gold
    }

    public enum IapCategory
    {
        Cash,
        Gold,
        StarterPack
    }

    public enum PlingType
    {
        Cash_Green,
        Gold,
        XP,
        Smiley,
        Gift
    }

    public enum SpeechBaloonType
    {
        Smile,
        XP,
        Gift,
        Cash,
        Diamond
    }
}
