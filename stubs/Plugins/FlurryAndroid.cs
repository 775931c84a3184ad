// Stands in for the Flurry analytics Android plug-in: events go to the log only.
using System.Collections.Generic;
using UnityEngine;

public class FlurryAndroid
{
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
        Debug.Log("Flurry event: " + eventName + (isTimed ? " (timed)" : ""));
    }

    public static void endTimedEvent(string eventName)
    {
        Debug.Log("Flurry timed event ended: " + eventName);
    }
}
