// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4, AppViewHitBuilder): records each screen and event hit.
using System.Collections.Generic;
using UnityEngine;

public class AppViewHitBuilder
{
	public string hit = "";
	public AppViewHitBuilder SetScreenName(string screenName) { hit = screenName + hit; return this; }
	public AppViewHitBuilder SetCustomDimension(int index, string value) { hit += " cd" + index + "=" + value; return this; }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
	// "screen NAME [cdI=V]" and "event CATEGORY/ACTION/LABEL/VALUE".
	public static List<string> hits = new List<string>();
	public void LogScreen(AppViewHitBuilder builder) { hits.Add("screen " + builder.hit); }
	public void LogEvent(string category, string action, string label, long value) { hits.Add("event " + category + "/" + action + "/" + label + "/" + value); }
}
