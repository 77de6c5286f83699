/*
 * The clan hub panel: its three buttons each play the tap sound and open the clan search, find or
 * create panel through PanelModel. Start subscribes the handlers and registers the panel with
 * ClanController, so it is destroyed together with the other clan panels after a join.
 */
using UnityEngine;

public class ClanMainPanelScript : PanelScript
{
    public tk2dUIItem clanSearchButton;
    public tk2dUIItem clanFindButton;
    public tk2dUIItem clanCreateButton;

    void Start()
    {
        clanSearchButton.OnClick += CreateClanSearchPanel;
        clanFindButton.OnClick += CreateClanFindPanel;
        clanCreateButton.OnClick += CreateClanCreatePanel;

        Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
    }

    void CreateClanSearchPanel()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<PanelModel>.instance.CreateClanSearchPanel();
    }

    void CreateClanFindPanel()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<PanelModel>.instance.CreateClanFindPanel();
    }

    void CreateClanCreatePanel()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        // Not the settings form: a new clan.
        Singleton<PanelModel>.instance.CreateClanCreatePanel(false);
    }
}
