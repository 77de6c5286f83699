using System;

/// <summary>
/// Opens the support service of the phone (SupportDesk): its help centre, a new ticket, or the
/// player's tickets.
/// </summary>
public class ZendeskController : Singleton<ZendeskController>
{
    /// <summary>
    /// onComplete hears whether the service took the ticket.
    /// </summary>
    public void OpenCreateTicket(string email, string subject, string comment, string tags, Action<bool> onComplete)
    {
        bool created = SupportDesk.CreateTicket(email, subject, comment, tags);
        if (onComplete != null)
        {
            onComplete(created);
        }
    }

    public void OpenExistingTickets()
    {
        SupportDesk.ShowTickets();
    }

    public void OpenHelpDesk()
    {
        SupportDesk.ShowHelpCenter();
    }
}
