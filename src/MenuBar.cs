using System.Collections.Generic;

/// <summary>
/// The tab bar at the bottom of the screen; it keeps the count of new things on each tab.
/// </summary>
public class MenuBar : Singleton<MenuBar>
{
    public tk2dUIItem tab6TabButton;

    private Dictionary<Tab, int> notificationCounts = new Dictionary<Tab, int>();

    public void IncreaseNotificationCount(Tab tab, int amount = 1)
    {
        notificationCounts[tab] = GetNotificationCount(tab) + amount;
    }

    public void DecreaseNotificationCount(Tab tab, int amount = 1)
    {
        notificationCounts[tab] = GetNotificationCount(tab) - amount;
    }

    private int GetNotificationCount(Tab tab)
    {
        int count;
        notificationCounts.TryGetValue(tab, out count);
        return count;
    }
}
