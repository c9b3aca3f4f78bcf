/// <summary>
/// A language the game offers: Name is its column in the localization table, LocaleIdentifier
/// drives number formats, FlagSprite is its flag in the atlas.
/// </summary>
public class Language
{
    public static readonly Language English = new Language("English", "en-US", "flag_en");
    public static readonly Language German = new Language("Deutsch", "de-DE", "flag_de");

    public static readonly Language[] All = { English, German };

    public string Name { get; private set; }
    public string LocaleIdentifier { get; private set; }
    public string FlagSprite { get; private set; }

    private Language(string name, string localeIdentifier, string flagSprite)
    {
        Name = name;
        LocaleIdentifier = localeIdentifier;
        FlagSprite = flagSprite;
    }

    #region Public API

    /// <summary>The language with that name (or locale); English when none matches.</summary>
    public static Language Get(string name)
    {
        foreach (Language language in All)
        {
            if (language.Name == name || language.LocaleIdentifier == name)
                return language;
        }
        return English;
    }

    #endregion
}
