// Stands in for the Flurry analytics Android plug-in: events go to the log and are recorded (Events, a
// stand-in-only list the host or a test reads); nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlurryAndroid
{
    // Stand-in only: each logged event with its parameters, in order.
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, parameters));
        Debug.Log("Flurry event: " + eventName + (isTimed ? " (timed)" : "")
            + (parameters != null && parameters.Count > 0 ? " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) : ""));
    }

    public static void endTimedEvent(string eventName)
    {
        Debug.Log("Flurry timed event ended: " + eventName);
    }
}
