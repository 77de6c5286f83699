using UnityEngine;

/// <summary>
/// The server's start-up announcement (ServerVarsModel.startMessage*). The message is the
/// localized text of its id, so a new message comes with the localization update doc. Yes opens
/// the message's link when it has one; No hides this message for good. A message that cannot be
/// closed keeps only its Yes button.
/// </summary>
public class StartupMessagePanelScript : PanelScript
{
	void Start()
	{
		SetDescription(ServerVarsModel.startMessageId);
		SetNoButtonText("DONT_SHOW_AGAIN");
		closeButton.gameObject.SetActive(ServerVarsModel.startMessageCanClose);
		noButton.gameObject.SetActive(ServerVarsModel.startMessageCanClose);
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		// A link of one character or less stands for none, as ServerVarsModel reads it.
		if (ServerVarsModel.startMessageButtonLink.Length > 1)
		{
			Application.OpenURL(ServerVarsModel.startMessageButtonLink);
		}
		if (ServerVarsModel.startMessageCanClose)
		{
			DestroyPanel();
		}
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		Singleton<GameModel>.instance.AddIgnoredStartupMessage(ServerVarsModel.startMessageId);
		SaveModel.Instance.Save();
		DestroyPanel();
	}
}
