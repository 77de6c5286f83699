/// <summary>
/// The server's startup announcement. Its message, link and closability
/// (ServerVarsModel.startMessage*) belong to a later job; for now it is a plain panel that its
/// close button closes.
/// </summary>
public class StartupMessagePanelScript : PanelScript
{
}
