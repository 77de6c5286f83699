using UnityEngine;

/// <summary>
/// An individual button in the list of languages
/// </summary>
public class LanguageButtonUIItem : tk2dUIItem
{
	public Language language;
	public tk2dSprite background;
}
