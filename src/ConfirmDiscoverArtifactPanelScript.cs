/// <summary>
/// Confirmation before discovering an artifact, titled ARTIFACTS by PanelModel. Nothing in the game
/// opens it or names a member of it (there is no artifact collection or discovery call): it is a
/// plain panel that its close button closes.
/// </summary>
public class ConfirmDiscoverArtifactPanelScript : PanelScript
{
}
