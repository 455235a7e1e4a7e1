// Stand-in for Unity's UnityEngine.WWW and WWWForm: a real HTTP GET or form POST off the frame thread; the frame loop marks it done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		internal static readonly List<WWW> pending = new List<WWW>();
		readonly Task task;
		byte[] body = new byte[0];
		string err;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			task = Fetch(url, form);
			pending.Add(this);
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null ? await http.GetAsync(url).ConfigureAwait(false) : await http.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception x)
			{
				err = x.Message;
			}
		}

		// Called at the start of a frame: waits for the requests in flight, then marks the finished ones done.
		internal static void Collect()
		{
			if (pending.Count == 0) return;
			var tasks = new List<Task>();
			foreach (WWW w in pending) tasks.Add(w.task);
			Task.WaitAll(tasks.ToArray(), 15000);
			foreach (WWW w in pending.ToArray())
				if (w.task.IsCompleted)
				{
					w.isDone = true;
					pending.Remove(w);
				}
		}

		public bool isDone { get; private set; }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public string error { get { return isDone ? err : null; } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}
	}
}
