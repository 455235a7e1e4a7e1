// Stand-in for the OneSignal push SDK: records initialisation and the push registration.
public class OneSignal
{
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

	public class UnityBuilder
	{
		public void EndInit() { initialized = true; }
	}

	public static bool initialized, registered;
	public static OSInFocusDisplayOption inFocusDisplayType;

	public static UnityBuilder StartInit(string appId, string googleProjectNumber = null) { return new UnityBuilder(); }
	public static void RegisterForPushNotifications() { registered = true; }
}
