// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: initialise, log in with read permissions, the logged-in
// user's id, a Graph request for the user's friends, app events (recorded). The account is the setting FACEBOOK_USER, "ID" or
// "ID:FRIEND_ID,FRIEND_ID"; when it is unset a login answers as cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
	}

	// The logged-in user; a new start (Engine.Reset) begins logged out, as each start of the host does.
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		internal string[] friends;
	}

	public static class FB
	{
		// The app events sent: name and parameters.
		public static List<KeyValuePair<string, Dictionary<string, object>>> events = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string account = Environment.GetEnvironmentVariable("FACEBOOK_USER");
			var result = new Result();
			if (!IsInitialized) result.Error = "FB.Init has not been called";
			else if (string.IsNullOrEmpty(account)) result.Cancelled = true;
			else
			{
				string[] parts = account.Split(':');
				AccessToken.CurrentAccessToken = new AccessToken
				{
					UserId = parts[0],
					friends = parts.Length > 1 ? parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries) : new string[0]
				};
			}
			callback(result);
		}

		// Answers "me/friends" for the logged-in user as the Graph API does: {"data":[{"id":"..."}, ...]}.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			var result = new Result();
			if (!IsLoggedIn) result.Error = "not logged in";
			else if (method != HttpMethod.GET || query.Trim('/').Split('?')[0] != "me/friends") result.Error = "unknown request " + query;
			else result.RawResult = "{\"data\":[" + string.Join(",", Array.ConvertAll(AccessToken.CurrentAccessToken.friends, id => "{\"id\":\"" + id + "\"}")) + "]}";
			callback(result);
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			events.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, parameters));
		}
	}
}
