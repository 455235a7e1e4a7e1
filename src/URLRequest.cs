using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Posts forms to the game's web service. A failed request answers {"success":0}, the reply every
// caller reads as a failure.
public static class URLRequest
{
	const string failed = "{\"success\":0}";
	static string domain;
	static Runner runner;

	class Runner : MonoBehaviour
	{
	}

	// GAME_API_URL, when set, points the game at another service (such as a local stand-in).
	public static string Domain {
		get {
			string url = Environment.GetEnvironmentVariable("GAME_API_URL");
			return string.IsNullOrEmpty(url) ? domain : url;
		}
		set { domain = value; }
	}

	public static void Post(string path, Dictionary<string, string> data, WWWCallBack callBack = null)
	{
		start(send(path, data, delegate (WWW www) {
			if (callBack != null) {
				callBack(string.IsNullOrEmpty(www.error) ? www.text : failed);
			}
		}));
	}

	// Loads the replied image into texture and answers "1", or the failure reply.
	public static void GetTexture(string path, Dictionary<string, string> data, Texture2D texture, WWWCallBack callBack)
	{
		start(send(path, data, delegate (WWW www) {
			callBack(string.IsNullOrEmpty(www.error) && texture.LoadImage(www.bytes) ? "1" : failed);
		}));
	}

	static IEnumerator send(string path, Dictionary<string, string> data, Action<WWW> done)
	{
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> pair in data) {
			form.AddField(pair.Key, pair.Value);
		}
		WWW www = new WWW(Domain + "/" + path, form);
		yield return www;
		done(www);
	}

	static void start(IEnumerator request)
	{
		if (runner == null) {
			GameObject holder = new GameObject("URLRequest");
			UnityEngine.Object.DontDestroyOnLoad(holder);
			runner = holder.AddComponent<Runner>();
		}
		runner.StartCoroutine(request);
	}
}
