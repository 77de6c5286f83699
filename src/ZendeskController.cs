using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The support-ticket service of the phone: each request is kept in calls and logged; a ticket is
/// taken as created.
/// </summary>
public class ZendeskController : Singleton<ZendeskController>
{
    public readonly List<string> calls = new List<string>();

    public void OpenCreateTicket(string email, string subject, string comment, string tags, Action<bool> onComplete)
    {
        Record("CreateTicket email:" + email + " subject:" + subject + " tags:" + tags + " comment:" + comment);
        onComplete(true);
    }

    public void OpenExistingTickets()
    {
        Record("ExistingTickets");
    }

    public void OpenHelpDesk()
    {
        Record("HelpDesk");
    }

    private void Record(string call)
    {
        calls.Add(call);
        Debug.Log("Zendesk: " + call);
    }
}
