/// <summary>
/// Info panel for one artifact: its name and story, the bonus it gives and the artifact damage it
/// adds (its row of the ArtifactInfo doc).
/// </summary>
public class ArtifactInfoPanel : PanelScript
{
	private ArtifactID artifactID;

	public void Initialize(ArtifactID ID)
	{
		artifactID = ID;
		SetTitle("ARTIFACT_NAME_" + artifactID);
		InfoDoc doc = InfoDocs.GetInfoDoc("ArtifactInfo");
		for (int i = 0; doc != null && i < doc.GetRowCount(); i++)
		{
			ArtifactID rowID;
			BonusType bonusType;
			if (doc.TryGetCell<ArtifactID>(i, "ArtifactID", out rowID, false) && rowID == artifactID && doc.TryGetCell<BonusType>(i, "BonusType", out bonusType))
			{
				BonusModel bonusModel = Singleton<BonusModel>.instance;
				SetDescription(LocalizationModel.GetLocalizedString("ARTIFACT_DESC_" + artifactID)
					+ "\n" + bonusModel.GetBonusDisplayString(doc.TryGetCellOrDefault(i, "BonusAmount", 0.0), bonusType)
					+ "\n" + bonusModel.GetBonusDisplayString(doc.TryGetCellOrDefault(i, "ArtifactDamage", 0.0), BonusType.ArtifactDamage));
				return;
			}
		}
		GHDebug.LogError("ArtifactInfo has no artifact " + artifactID);
	}
}
