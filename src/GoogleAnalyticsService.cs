/*
 * Static entry points for reporting timings, events, screen views and transactions. Every method
 * body here is empty, so each call returns at once without recording or sending anything.
 */
using UnityEngine;

public class GoogleAnalyticsService
{
    public static void TrackTime(string category, string variable, int time, string label)
    {
    }

    public static void SendEvent(string category, string action, string label = "")
    {
    }
    
    public static void SendEvent(string category, string action, string label, int value)
    {
    }
    

    public static void SendScreen(string screenName)
    {
    }

    public static void SendTransaction(string id, string affiliation = "", string currencyCode = "", float revenue = 0, float shipping = 0, float tax = 0)
    {
    }

}
