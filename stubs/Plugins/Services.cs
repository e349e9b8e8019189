// Plain stand-ins for the plug-ins that reach a device or a service: Vibration (the phone's
// vibrator), GoogleAnalyticsV3 (an analytics service), AdMobPlugin (an ad banner) and the ad SDK's
// TapjoyEvent and TapjoyEventRequest. They only log what is asked of them.
using UnityEngine;

public static class Vibration
{
    public static bool HasVibrator()
    {
        return true;
    }

    public static void Vibrate()
    {
        Debug.Log("Vibration.Vibrate");
    }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GA.LogEvent " + eventCategory + " " + eventAction + " " + eventLabel + " " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("GA.LogScreen " + title);
    }
}

public class AdMobPlugin : MonoBehaviour
{
    public void Show()
    {
        Debug.Log("AdMobPlugin.Show");
    }

    public void Hide()
    {
        Debug.Log("AdMobPlugin.Hide");
    }
}

public class TapjoyEvent
{
}

public class TapjoyEventRequest
{
}
