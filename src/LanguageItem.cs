using UnityEngine;

/// <summary>
/// Marks an item of the language grid with the name of the language it selects.
/// </summary>
public class LanguageItem : MonoBehaviour
{
    public string language;
}
