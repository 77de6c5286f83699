using System;

/// <summary>
/// Info panel for one artifact. What it shows belongs to the artifacts job.
/// </summary>
public class ArtifactInfoPanel : PanelScript
{
	private ArtifactID artifactID;

	public void Initialize(ArtifactID ID)
	{
		artifactID = ID;
		throw new NotImplementedException();
	}
}
