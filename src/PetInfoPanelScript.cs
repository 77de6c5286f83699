/// <summary>
/// Info panel for one pet: its name, its level, and its damage and bonus at that level.
/// </summary>
public class PetInfoPanelScript : PanelScript
{
	private PetID petID;

	public void Initialize(PetID ID)
	{
		petID = ID;
		SetTitle("PET_NAME_" + petID);
		PetInfo info = Singleton<PetModel>.instance.GetPetInfo(petID);
		BonusModel bonusModel = Singleton<BonusModel>.instance;
		SetDescription(GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", info.level.ToString())
			+ "\n" + bonusModel.GetBonusDisplayString(info.GetActiveDamage(info.level), BonusType.PetDamage)
			+ "\n" + bonusModel.GetBonusDisplayString(info.GetActiveBonus(info.level), info.bonusType));
	}
}
