// The host's commands: starts the game at Home and runs typed commands (scene, tap, click, key, pause, resume, wait, show, quit), returning what the screen shows
// and the ads and shares that the command brought on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
	static Action next;
	static bool hooked;
	static int seen, adsSeen, appLovinSeen, sharesSeen;
	static bool banner;

	// Makes the persistent objects once, opens Home and runs its first frame; returns the first screen.
	public static string Start(string prefsFile = null)
	{
		PlayerPrefs.filePath = prefsFile;
		Engine.sceneBuilder = Scenes.Build;
		if (!hooked)
		{
			hooked = true;
			// Input arrives inside a frame, as in Unity: a scene loaded by it is loaded at the frame's end.
			Engine.onFrame += dt =>
			{
				Action a = next;
				next = null;
				if (a != null) a();
			};
		}
		seen = Engine.errors.Count;
		adsSeen = Appodeal.shown.Count;
		appLovinSeen = AppLovin.shown.Count;
		sharesSeen = NativeShare.files.Count;
		banner = Appodeal.bannerVisible;
		Scenes.Persistent();
		SceneManager.LoadScene("Home");
		Engine.Frame();
		return Execute("show");
	}

	public static string Execute(string line)
	{
		var o = new StringBuilder();
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w.Length == 0 ? "" : w[0])
			{
				case "scene":
					SceneManager.LoadScene(w[1]);
					Engine.Frame();
					break;
				case "tap":
					Tap(int.Parse(w[1]), int.Parse(w[2]), o);
					break;
				case "click":
					// A button with several listeners, as Unity's inspector wires them: "retryGame+Close".
					foreach (string method in w[2].Split('+'))
						Click(w[1], method, w.Length > 3 ? w[3] : null, o);
					break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					Engine.Frame();
					break;
				case "pause":
				case "resume":
					// As Unity tells every script when the phone puts the app in the background and brings it back.
					Deliver(() => Engine.SendToAll("OnApplicationPause", w[0] == "pause"));
					break;
				case "wait":
					Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
					break;
				case "show":
					if (w.Length == 1)
					{
						foreach (GameObject r in SceneManager.GetActiveScene().GetRootGameObjects())
							o.Append(Render(r, 0));
					}
					else
					{
						GameObject g = Lookup(w[1]);
						o.Append(g == null ? "no object " + w[1] + "\n" : Render(g, 0));
					}
					break;
				case "quit":
				case "":
					break;
				default:
					o.Append("unknown command " + w[0] + "\n");
					break;
			}
		}
		catch (Exception x)
		{
			o.Append(x is IndexOutOfRangeException || x is FormatException || x is ArgumentException || x is InvalidCastException || x is OverflowException
				? "usage: scene NAME | tap X Y | click PATH METHOD [ARG] | key NAME | pause | resume | wait SECONDS | show [PATH] | quit\n"
				: "ERROR: " + x + "\n");
		}
		Shown(o, Appodeal.shown, ref adsSeen, "ad shown: ");
		Shown(o, AppLovin.shown, ref appLovinSeen, "ad shown: ");
		if (banner != Appodeal.bannerVisible) o.Append((banner = Appodeal.bannerVisible) ? "banner shown\n" : "banner hidden\n");
		Shown(o, NativeShare.files, ref sharesSeen, "shared: ");
		if (seen > Engine.errors.Count) seen = 0;
		for (; seen < Engine.errors.Count; seen++)
		{
			string[] l = Engine.errors[seen].Split('\n');
			string at = l.FirstOrDefault(s => s.Contains(".cs:line")) ?? l.FirstOrDefault(s => s.TrimStart().StartsWith("at "));
			o.Append("ERROR: " + l[0].Trim() + (at == null ? "" : " " + Regex.Replace(at.Trim(), " in .*[/\\\\]", " in ")) + "\n");
		}
		return o.ToString();
	}

	// The ad and share stand-ins' records since the last command, one line each.
	static void Shown(StringBuilder o, List<string> records, ref int read, string label)
	{
		if (read > records.Count) read = 0;
		for (; read < records.Count; read++) o.Append(label + records[read] + "\n");
	}

	static IEnumerable<GameObject> Roots() { return SceneManager.GetActiveScene().GetRootGameObjects(true); }
	static Component[] Comps(GameObject g) { return g.GetComponents<Component>(); }

	// As GameObject.Find, but never makes a missing object.
	static GameObject Lookup(string path)
	{
		string[] p = path.Split('/');
		GameObject g = null;
		foreach (GameObject r in Roots())
			if ((g = p.Length == 1 ? Search(r.transform, p[0]) : r.name == p[0] ? r : null) != null) break;
		for (int i = 1; g != null && i < p.Length; i++)
		{
			GameObject found = null;
			foreach (Transform ch in g.transform)
				if (ch.name == p[i]) { found = ch.gameObject; break; }
			g = found;
		}
		return g;
	}

	static GameObject Search(Transform t, string name)
	{
		if (t.name == name) return t.gameObject;
		foreach (Transform ch in t)
		{
			GameObject g = Search(ch, name);
			if (g != null) return g;
		}
		return null;
	}

	static void Deliver(Action a)
	{
		next = a;
		Engine.Frame();
		Engine.Frame();
	}

	static void Tap(int x, int y, StringBuilder o)
	{
		GameObject board = Lookup("Canvas/CenterGroup/Board");
		if (board != null)
			foreach (Transform t in board.transform)
			{
				Vector2 p = ((RectTransform)t).anchoredPosition;
				if (t.gameObject.activeInHierarchy && t.GetComponent<BlockManager>() != null
					&& Mathf.RoundToInt(p.x / BoardManager.blockSize) == x && Mathf.RoundToInt(p.y / BoardManager.blockSize) == y)
				{
					Deliver(() => t.gameObject.SendMessage("OnMouseDown"));
					return;
				}
			}
		o.Append("no block at " + x + "," + y + "\n");
	}

	// A button: the first script on the object with a public METHOD taking no argument, or ARG as its first one.
	static void Click(string path, string method, string arg, StringBuilder o)
	{
		GameObject g = Lookup(path);
		if (g == null || !g.activeInHierarchy)
		{
			o.Append((g == null ? "no object " : "inactive: ") + path + "\n");
			return;
		}
		foreach (Component c in Comps(g))
			if (c is MonoBehaviour)
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					ParameterInfo[] p = m.GetParameters();
					int given = arg == null ? 0 : 1;
					if (m.Name != method || p.Length < given || p.Skip(given).Any(x => !x.IsOptional)) continue;
					object[] a = p.Select(x => x.DefaultValue).ToArray();
					if (arg != null) a[0] = p[0].ParameterType.IsEnum ? Enum.Parse(p[0].ParameterType, arg) : Convert.ChangeType(arg, p[0].ParameterType, CultureInfo.InvariantCulture);
					Deliver(() => m.Invoke(c, a));
					return;
				}
		o.Append("no " + method + " on " + path + "\n");
	}

	// One line an object: name, (inactive), (hidden) for a transparent CanvasGroup, its Text or InputField content; equal siblings are counted.
	static string Render(GameObject g, int depth)
	{
		var sb = new StringBuilder();
		sb.Append(' ', depth * 2).Append(g.name);
		if (!g.activeSelf) sb.Append(" (inactive)");
		foreach (Component c in Comps(g))
		{
			if (c is CanvasGroup cg && cg.alpha == 0) sb.Append(" (hidden)");
			// A block's colour is its type; the cell is where a tap finds it.
			if (c is BlockManager b)
			{
				Vector2 p = ((RectTransform)g.transform).anchoredPosition;
				sb.Append(" [type " + b.type + " at " + Mathf.RoundToInt(p.x / BoardManager.blockSize) + "," + Mathf.RoundToInt(p.y / BoardManager.blockSize) + "]");
			}
			string t = c is Text x ? x.text : c is InputField f ? f.text : null;
			if (t != null) sb.Append(": \"" + t.Replace("\n", "\\n") + "\"");
		}
		sb.Append('\n');
		string prev = null;
		int n = 0;
		foreach (Transform ch in g.transform)
		{
			string r = Render(ch.gameObject, depth + 1);
			if (r == prev) { n++; continue; }
			Flush(sb, prev, n);
			prev = r;
			n = 1;
		}
		Flush(sb, prev, n);
		return sb.ToString();
	}

	static void Flush(StringBuilder sb, string s, int n)
	{
		if (s != null) sb.Append(n > 1 ? s.Insert(s.IndexOf('\n'), " x" + n) : s);
	}
}
