/*
 * Wires the support panel's three buttons in Awake: each click plays the same tap sound, then
 * opens the help desk, the new-request panel or the list of earlier requests.
 */
using UnityEngine;

public sealed class SupportPanelScript : PanelScript 
{
	public tk2dUIItem helpCenterButton;
    public tk2dUIItem requestSupportButton;
    public tk2dUIItem viewTicketsButton;
	
	protected override void Awake()
	{
		// Base setup runs first so the panel is ready before the click handlers are attached.
		base.Awake();
		
		helpCenterButton.OnClick += HelpCenterButtonHandler;
        requestSupportButton.OnClick += RequestSupportButtonHandler;
        viewTicketsButton.OnClick += ViewTicketsButtonHandler;
	}

    void HelpCenterButtonHandler()
    {
		//Play Sound
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		
        // Opens the external help desk through the help-desk controller singleton.
        Singleton<ZendeskController>.instance.OpenHelpDesk();
    }

	void RequestSupportButtonHandler()
	{
		//Play Sound
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		
		// Create Request Support Panel
		Singleton<PanelModel>.instance.CreateRequestSupportPanel();

	}

	void ViewTicketsButtonHandler()
	{
		//Play Sound
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		
		// Create View Request Tickets Page
        Singleton<ZendeskController>.instance.OpenExistingTickets();
	}
}
