//ClanSearchPanel.cs
using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Panel listing the joinable clans returned by ClanController.ClanSearch. It searches once on
/// Start and again on each refresh, rebuilding the rows every time.
/// </summary>
public class ClanSearchPanel : PanelScript {

	public Canvas canvas;
	public GameObject canvasContainer;
	public ClanSearchListItem clanSearchListItemPrefab;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	public TextMeshPro noClanText;
	public tk2dUIItem clanCodeButton;
	public tk2dUIItem refreshButton;

	private int screenBlockerID;

	void Start () {
		// The canvas renders through the HUD camera. Both large buttons share the close handler,
		// and the panel registers itself with ClanController through AddClanPanelsToDestroy.
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		clanCodeButton.OnClick += CreateClanFindPanel;
		refreshButton.OnClick += RefreshButtonClicked;
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
        ShowJoinableClans();
		Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
    }

    private void ShowJoinableClans()
    {
        screenBlockerID = ScreenBlocker.Add(15f, true);
        Singleton<ClanController>.instance.ClanSearch(ClanSearchComplete);
    }

    /// <summary>
    /// Runs when the search returns. It removes the blocker from ShowJoinableClans, destroys
    /// existing rows so a refresh does not duplicate them, and toggles the empty-list text. It then
    /// creates one row per clan in list order.
    /// </summary>
    private void ClanSearchComplete(List<Clan> clanList) 
    {
    	ScreenBlocker.Remove(screenBlockerID);
    	// clean up canvas image holder first.
		foreach (Transform child in canvasContainer.transform) {
			Destroy(child.gameObject);
		}
		// if there are clans, hide the no clan text
		if(clanList.Count > 0) {
			noClanText.gameObject.SetActive(false);
		} else {
			noClanText.gameObject.SetActive(true);
		}

		// create the clan objects
		for(int i = 0; i < clanList.Count; i++) {
			GameObject clanListItemObj = Instantiate(clanSearchListItemPrefab.gameObject);
			Clan retClan = clanList[i];
			// Even indices get the alternate background, so rows 0, 2 and 4 are tinted and rows 1,
			// 3 and 5 are not.
			clanListItemObj.GetComponent<ClanSearchListItem>().Init(retClan, i % 2 == 0);
			clanListItemObj.transform.SetParent(canvasContainer.transform);
			// After parenting, each row is placed at local z -0.1 and its local scale is reset to
			// one.
			clanListItemObj.transform.localPosition = Vector3.forward * -0.1f;
          	clanListItemObj.transform.localScale = Vector3.one;
        }
    }

    private void CreateClanFindPanel() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
    	Singleton<PanelModel>.instance.CreateClanFindPanel();
    }

    private void RefreshButtonClicked() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
    	ShowJoinableClans();
    }
}
