using UnityEngine;

/// <summary>
/// Alert and confirmation dialog: Yes and No run their delegates and then close the panel,
/// unless it was made not closable, in which case only the delegates run.
/// </summary>
public class AlertPanelScript : PanelScript
{
	private bool isClosable = true;

	public void HideNoButton()
	{
		noButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// For messages the player must not dismiss: the close button is hidden and Yes and No no
	/// longer close the panel.
	/// </summary>
	public void MakePanelNotClosable()
	{
		isClosable = false;
		closeButton.gameObject.SetActive(false);
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		if (isClosable)
		{
			DestroyPanel();
		}
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		if (isClosable)
		{
			DestroyPanel();
		}
	}
}
