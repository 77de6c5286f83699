/*
 * Gives each listed enum one shared, read-only comparer, set once by the static initializer to
 * EqualityComparer<T>.Default, so two keys match exactly when their enum values are equal. Every
 * dictionary built with one of these fields shares that single instance for its enum type.
 */
using System.Collections.Generic;

/// <summary>
/// Equality comparers for the enum keys of the game's dictionaries.
/// </summary>
public static class GHComparers
{
	/// <summary>
	/// A dictionary given one of these matches keys the same way as one built without a comparer,
	/// since that case also falls back to the default comparer.
	/// </summary>
	public static readonly IEqualityComparer<ActiveSkillID> ActiveSkillIDComparer = EqualityComparer<ActiveSkillID>.Default;
	public static readonly IEqualityComparer<AudioGroupEnum> AudioGroupEnumComparer = EqualityComparer<AudioGroupEnum>.Default;
	public static readonly IEqualityComparer<BonusType> BonusTypeComparer = EqualityComparer<BonusType>.Default;
	public static readonly IEqualityComparer<CharacterType> CharacterTypeComparer = EqualityComparer<CharacterType>.Default;
	public static readonly IEqualityComparer<EquipmentCategory> EquipmentCategoryComparer = EqualityComparer<EquipmentCategory>.Default;
	public static readonly IEqualityComparer<EquipmentID> EquipmentIDComparer = EqualityComparer<EquipmentID>.Default;
	public static readonly IEqualityComparer<GHFont> GHFontComparer = EqualityComparer<GHFont>.Default;
	public static readonly IEqualityComparer<GHtk2dFont> GHtk2dFontComparer = EqualityComparer<GHtk2dFont>.Default;
	public static readonly IEqualityComparer<HelperID> HelperIDComparer = EqualityComparer<HelperID>.Default;
	public static readonly IEqualityComparer<IAPItem> IAPItemComparer = EqualityComparer<IAPItem>.Default;
	public static readonly IEqualityComparer<Language> LanguageComparer = EqualityComparer<Language>.Default;
	public static readonly IEqualityComparer<PlatformPosition> PlatformPositionComparer = EqualityComparer<PlatformPosition>.Default;
	public static readonly IEqualityComparer<SoundEnum> SoundEnumComparer = EqualityComparer<SoundEnum>.Default;
}
