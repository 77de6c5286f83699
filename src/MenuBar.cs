using UnityEngine;

/// <summary>
/// The tab bar at the bottom of the screen: a button and a panel for each Tab, in Tab order, one
/// panel open at a time (the sword master's at the start). Each button shows its tab's count of
/// new things while it is above zero.
/// </summary>
public class MenuBar : Singleton<MenuBar>
{
    public tk2dUIItem tab6TabButton;
    public tk2dUIItem[] tabButtons;
    public GameObject[] tabPanels;

    private void Awake()
    {
        for (int i = 0; i < tabButtons.Length; i++)
        {
            Tab tab = (Tab)i;
            tabButtons[i].OnClick += () =>
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                ShowTab(tab);
            };
            IncreaseNotificationCount(tab, 0);   // hides the count until there is one
        }
    }

    // After every panel's Awake has hooked it to the game, so a closed tab still follows it.
    private void Start()
    {
        ShowTab(Tab.TabPlayer);
    }

    private void ShowTab(Tab tab)
    {
        for (int i = 0; i < tabPanels.Length; i++)
        {
            tabPanels[i].SetActive(i == (int)tab);
        }
    }

    public void IncreaseNotificationCount(Tab tab, int amount = 1)
    {
        CircleCountScript count = tabButtons[(int)tab].GetComponent<CircleCountScript>();
        count.Increase(amount);
        count.countText.gameObject.SetActive(count.CurrentCount > 0);
    }

    public void DecreaseNotificationCount(Tab tab, int amount = 1)
    {
        IncreaseNotificationCount(tab, -amount);
    }
}
