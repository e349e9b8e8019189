/*
 * Static front over a shared analytics tracker: every call forwards to instance, which must be
 * assigned before first use; exceptions and errors become events with value zero.
 */
using System;

public class GA
{
	public static GoogleAnalyticsV3 instance;

	public static void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		instance.LogEvent(eventCategory, eventAction, eventLabel, value);
	}

	public static void LogException(string eventAction, Exception e)
	{
		GA.instance.LogEvent("Exception", eventAction, e.ToString(), 0L);
	}

	public static void LogError(string eventAction, string eventLabel)
	{
		GA.instance.LogEvent("Error", eventAction, eventLabel, 0L);
	}

	public static void LogScreen(string title)
	{
		GA.instance.LogScreen(title);
	}
}
