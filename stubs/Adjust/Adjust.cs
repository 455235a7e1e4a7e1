// Stand-in for the Adjust SDK (com.adjust.sdk): keeps the started config and the token of every tracked event.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Sandbox, Production }
	public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

	public class AdjustConfig
	{
		public string appToken;
		public AdjustEnvironment environment;
		public AdjustLogLevel logLevel;
		public AdjustConfig(string appToken, AdjustEnvironment environment) { this.appToken = appToken; this.environment = environment; }
		public void setLogLevel(AdjustLogLevel level) { logLevel = level; }
	}

	public class AdjustEvent
	{
		public string eventToken;
		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
	}

	public class Adjust
	{
		public static AdjustConfig config;
		public static List<string> events = new List<string>();
		public static void start(AdjustConfig adjustConfig) { config = adjustConfig; }
		/// <summary>
		/// Only records the token; the Adjust SDK sends the event.
		/// </summary>
		public static void trackEvent(AdjustEvent adjustEvent) { events.Add(adjustEvent.eventToken); }
	}
}
