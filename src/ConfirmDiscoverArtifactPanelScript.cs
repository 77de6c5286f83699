/// <summary>
/// Confirmation before discovering an artifact. Its offer belongs to the artifacts job; for now it
/// is a plain panel that its close button closes.
/// </summary>
public class ConfirmDiscoverArtifactPanelScript : PanelScript
{
}
