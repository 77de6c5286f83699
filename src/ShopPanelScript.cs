using System;

/// <summary>
/// The shop. Its items read their icons from the sprite collections here; filling the shop belongs
/// to the shop job.
/// </summary>
public class ShopPanelScript : PanelScript
{
	public tk2dSpriteCollectionData ShopCollection;
	public tk2dSpriteCollectionData EquipmentCollection;
	public tk2dSpriteCollectionData HUDCollection;
	public tk2dSpriteCollectionData PetCollection;

	public void Init()
	{
		throw new NotImplementedException();
	}
}
