/*
 * Holds a panel of test buttons that is shown and hidden by moving it on or off screen instead of
 * deactivating it. Destroying the panel only hides it.
 */
using UnityEngine;
using TMPro;

public class TestButtonPanelScript : PanelScript {
	int monsterIndex = 0;
	int monsterID = 0;
	int clanMembers = 0;
	
	public tk2dUIItem[] testButtons;
	public TextMeshPro[] testButtonTexts;

	void Start() {
        HidePanel();
	}

    /// <summary>
    /// Writes to entry 18, so testButtonTexts needs at least 19 entries.
    /// </summary>
    void RefreshRoundingUpgrades() {
        if (OptionsController.instance.roundUpgrades) {
            testButtonTexts[18].text = "Rounding Upgrades On";
        }
        else {
            testButtonTexts[18].text = "Rounding Upgrades Off";
        }
    }

    public override void DestroyPanel() {
        HidePanel();
    }

    public void ShowPanel() {
        gameObject.transform.position = new Vector3( 0f, 100, -20f );
    }
    /// <summary>
    /// x = -1000 places the panel off screen. ShowPanel puts it back at x = 0 with the same y and
    /// depth.
    /// </summary>
    public void HidePanel() {
        gameObject.transform.position = new Vector3( -1000f, 100, -20f );
    }



}
