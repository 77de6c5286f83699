/// <summary>
/// Info panel for one pet. It shows the pet's name; its level and bonus belong to the pets job.
/// </summary>
public class PetInfoPanelScript : PanelScript
{
	private PetID petID;

	public void Initialize(PetID ID)
	{
		petID = ID;
		SetTitle("PET_NAME_" + petID);
	}
}
