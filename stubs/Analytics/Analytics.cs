// Stand-in for the analytics libraries: a plain stand-in that logs each session start and event.
using UnityEngine;

public static class ELNERENAnalytics
{
	public static void StartSession(string appId)
	{
		Debug.Log("Analytics session: " + appId);
	}

	public static void LogEvent(string category, string action)
	{
		Debug.Log("Analytics event: " + category + " / " + action);
	}
}

public static class STFAnalytics
{
	public static void LogEvent(string category, string action)
	{
		Debug.Log("Analytics event: " + category + " / " + action);
	}
}
