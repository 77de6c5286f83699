/*
 * Shows a WWW request's progress, polled every 0.1 seconds until the panel is destroyed.
 */
using UnityEngine;

public class LoadingPanelScript : PanelScript
{
	private WWW request;
	public bool cancelPressed;

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();

		cancelPressed = true;
	}

	public override void DestroyPanel()
	{
		base.DestroyPanel();
		CancelInvoke("UpdateProgress");
	}

	public void Init(WWW request)
	{
		this.request = request;

		InvokeRepeating("UpdateProgress", 0, 0.1f);
	}

	void UpdateProgress()
	{
		if (request != null)
		{
			// The escaped percent sign is a literal, so progress is scaled by hand; 0.5 shows as
			// 50.00%.
			description.text = (request.progress * 100f).ToString("0.00\\%");
			description.color = Color.Lerp(Color.red, Color.green, request.progress);
		}
	}
}
