// Stand-in for the game's web service (scores.example/api): answers the forms that src/Api.cs posts to
// /api/api.php?i=NAME from the data files and from what was posted before (users, best scores), kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Web;

namespace GameServer
{
	public class Server : IDisposable
	{
		class User { public int id; public string hash, name, facebookID; }

		const int pageSize = 50;
		const string ok = "{\"success\":1}", fail = "{\"success\":0,\"status\":\"error\"}";
		// A blank white 50x50 PNG: language icons and share images.
		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAADIAAAAyCAAAAAA7VNdtAAAAI0lEQVR42mP4TzJgGNUyqmVUy6iWUS2jWka1jGoZ1TLUtAAAaaW6xHjbkMUAAAAASUVORK5CYII=");
		static readonly JsonSerializerOptions options = new JsonSerializerOptions {
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
		};

		HttpListener listener = new HttpListener();
		Dictionary<string, string> files = new Dictionary<string, string>();
		List<User> users = new List<User>();
		Dictionary<string, Dictionary<int, int>> scores = new Dictionary<string, Dictionary<int, int>>();
		Dictionary<string, List<Dictionary<string, string>>> posted = new Dictionary<string, List<Dictionary<string, string>>>();

		public Server(int port, string dataDir)
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			foreach (string file in Directory.GetFiles(dataDir, "*.json")) {
				files[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
			}
		}

		public void Start()
		{
			listener.Start();
			new Thread(loop) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		void loop()
		{
			while (true) {
				HttpListenerContext ctx;
				try {
					ctx = listener.GetContext();
				} catch (Exception) {
					return;
				}
				byte[] body;
				try {
					body = handle(ctx);
				} catch (Exception) {
					body = Encoding.UTF8.GetBytes(fail);
				}
				try {
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				} catch (Exception) {
				}
			}
		}

		byte[] handle(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath, name = ctx.Request.QueryString["i"] ?? "";
			ctx.Response.ContentType = "application/json; charset=utf-8";
			if (path == "/api/_posted") {
				return Encoding.UTF8.GetBytes(json(posted.GetValueOrDefault(name) ?? new List<Dictionary<string, string>>()));
			}
			if (path == "/api/api.php" && ctx.Request.HttpMethod == "POST") {
				var query = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
				Dictionary<string, string> form = query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]);
				if (!posted.ContainsKey(name)) posted[name] = new List<Dictionary<string, string>>();
				posted[name].Add(form);
				if (posted[name].Count > 100) posted[name].RemoveAt(0);
				if (name != "shareImage") {
					return Encoding.UTF8.GetBytes(answer(name, form, ctx.Request.Url.GetLeftPart(UriPartial.Authority)));
				}
			} else if (!path.StartsWith("/api/icon/")) {
				ctx.Response.StatusCode = 404;
				return new byte[0];
			}
			ctx.Response.ContentType = "image/png";
			return blankPng;
		}

		string answer(string name, Dictionary<string, string> form, string site)
		{
			User user = users.FirstOrDefault(u => u.hash == form.GetValueOrDefault("hash"));
			switch (name) {
			case "user":
				string status = "old";
				if (user == null) {
					user = new User { id = users.Count + 1, hash = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant() };
					user.name = "Player" + user.id;
					users.Add(user);
					status = "new";
				}
				return json(new { success = 1, status = status, hash = user.hash, userID = user.id, remote = new { } });
			case "remoteSettings":
				return json(new { success = 1, data = node("remoteSettings") });
			case "levels":
				return json(new { success = 1, levels = node("levels") });
			case "mode_levels":
				JsonObject modeLevels = node("mode_levels").AsObject();
				modeLevels["success"] = 1;
				return modeLevels.ToJsonString(options);
			case "languages":
				JsonArray languages = node("languages").AsArray();
				foreach (JsonNode language in languages) {
					language["icon"] = site + "/api/icon/" + language["lang"] + ".png";
				}
				return json(new { success = 1, data = languages });
			case "lang":
				string lang = "lang_" + form.GetValueOrDefault("newLang");
				return json(new { success = 1, data = node(files.ContainsKey(lang) ? lang : "lang_en") });
			case "saveScore":
				string score = form["score"];
				if (user == null || form["checksum"] != Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(score))).ToLowerInvariant()) {
					return fail;
				}
				int value = int.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(score)));
				Dictionary<int, int> best = board(form["gameMode"]);
				if (!best.ContainsKey(user.id) || value > best[user.id]) best[user.id] = value;
				return ok;
			case "endless_leaderboard":
				return leaderboard(user, "endless", form, null);
			case "classic_leaderboard":
				return leaderboard(user, "classic", form, null);
			case "makeFifteen_leaderboard":
				return leaderboard(user, "makeFifteen", form, null);
			case "bonusFifteen_leaderboard":
				return leaderboard(user, "bonusFifteen", form, null);
			case "facebook_leaderboard":
				return leaderboard(user, "endless", form, form["friends"]);
			case "updateName":
				if (user == null) return fail;
				user.name = form["name"];
				return ok;
			case "saveToken":
				if (user != null) user.facebookID = form["facebookID"];
				return ok;
			case "log": case "saveLevelFail": case "saveModLevelFail": case "saveBoostReport":
				return ok;
			}
			return fail;
		}

		// The best scores of one game mode ranked high to low; with friends (Facebook ids) only those users and the caller.
		string leaderboard(User user, string mode, Dictionary<string, string> form, string friends)
		{
			Dictionary<int, int> best = board(mode);
			HashSet<string> ids = friends == null ? null : new HashSet<string>(friends.Split(','));
			List<User> ranked = users.Where(u => best.ContainsKey(u.id) && (ids == null || u == user || !string.IsNullOrEmpty(u.facebookID) && ids.Contains(u.facebookID)))
				.OrderByDescending(u => best[u.id]).ThenBy(u => u.id).ToList();
			Func<User, object> row = u => new { rank = ranked.IndexOf(u) + 1, name = u.name, score = best.GetValueOrDefault(u.id) };
			int page = int.TryParse(form.GetValueOrDefault("page"), out page) ? page : 0;
			var list = ranked.Skip(page * pageSize).Take(pageSize).Select(row);
			return json(new { success = 1, data = new { list = list, own = user == null ? null : row(user) } });
		}

		Dictionary<int, int> board(string mode)
		{
			if (!scores.ContainsKey(mode)) scores[mode] = new Dictionary<int, int>();
			return scores[mode];
		}

		JsonNode node(string file)
		{
			return JsonNode.Parse(files[file]);
		}

		static string json(object value)
		{
			return JsonSerializer.Serialize(value, options);
		}
	}
}
