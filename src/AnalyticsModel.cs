/*
 * Each Log method builds one line of text that starts with the event name and passes it to Record.
 * Record appends that line to calls and writes it to the Unity log with an "Analytics: " prefix.
 * Nothing here sends or clears entries, so calls grows by one entry per logged event for the
 * object's lifetime.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics service of the phone: each event it is told is kept in calls and logged.
/// </summary>
public class AnalyticsModel : Singleton<AnalyticsModel>
{
    /// <summary>
    /// Readonly fixes only which list the field holds; other code can still read, add to or clear
    /// its entries.
    /// </summary>
    public readonly List<string> calls = new List<string>();

    public void LogCurrentVersion()
    {
        Record("CurrentVersion " + GameModel.appVersion);
    }

    public void LogFairyShown()
    {
        Record("FairyShown");
    }

    public void LogFatFairyShown()
    {
        Record("FatFairyShown");
    }

    public void LogFairyVideoShown(FairyReward videoReward)
    {
        Record("FairyVideoShown " + videoReward);
    }

    public void LogIAP(IAPItem iapItem, string receipt, string signature, PurchaseType purchaseType, string note)
    {
        Record("IAP " + iapItem + " " + purchaseType + " " + note + " receipt:" + receipt + " signature:" + signature);
    }

    public void LogPurchaseItem(PurchaseType purchaseType, string itemName, ResourceType resourceType, int cost, int amount)
    {
        Record("PurchaseItem " + purchaseType + " " + itemName + " " + resourceType + " " + cost + " x" + amount);
    }

    public void LogResourceGain(ResourceType resourceType, int amount, string source, string note)
    {
        Record("ResourceGain " + resourceType + " " + amount + " " + source + " " + note);
    }

    private void Record(string call)
    {
        calls.Add(call);
        Debug.Log("Analytics: " + call);
    }
}
