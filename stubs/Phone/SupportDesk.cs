// Stand-in for the support-ticket service on the phone (the help-desk SDK that the game's ZendeskController opens):
// no network. Each ticket it is given is kept in Tickets and printed to standard error; the ticket list prints them
// back; the help centre only says it was opened.
using System;
using System.Collections.Generic;

public static class SupportDesk
{
    public class Ticket { public int Id; public string Email, Subject, Comment, Tags; }

    public static readonly List<Ticket> Tickets = new List<Ticket>();

    public static void ShowHelpCenter() { Console.Error.WriteLine("[Support] help centre opened"); }

    // Every ticket is taken.
    public static bool CreateTicket(string email, string subject, string comment, string tags)
    {
        var t = new Ticket { Id = Tickets.Count + 1, Email = email, Subject = subject, Comment = comment, Tags = tags };
        Tickets.Add(t);
        Console.Error.WriteLine("[Support] ticket " + t.Id + " created: " + Describe(t));
        return true;
    }

    public static void ShowTickets()
    {
        Console.Error.WriteLine("[Support] " + Tickets.Count + " ticket(s)");
        foreach (var t in Tickets) Console.Error.WriteLine("[Support] ticket " + t.Id + ": " + Describe(t));
    }

    static string Describe(Ticket t) { return t.Email + " | " + t.Subject + " | " + t.Tags + " | " + t.Comment; }
}
