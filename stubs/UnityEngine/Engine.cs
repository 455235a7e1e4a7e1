// Stand-in for Unity's player loop (no Unity counterpart by this name): frames on game time, lifecycle calls, deferred destroys, scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double next;
			internal float rate;
		}

		internal static double now;
		internal static int frameCount;
		internal static bool inFrame;
		internal static string pendingScene;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static float time { get { return (float)now; } }
		public static event Action<float> onFrame;
		public static Action<string> sceneBuilder;
		public static readonly List<string> errors = new List<string>();

		// A root object outside the scene, as a prefab asset: no messages, not found by Find, kept across scene loads.
		public static GameObject Prefab(string name)
		{
			return new GameObject(name) { prefab = true };
		}

		// Calls a method by name (public or not, no parameter or one) and reports what it throws; false when there is none.
		internal static bool Call(Component c, string name, object arg = null)
		{
			Type type = c.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && x.GetParameters().Length <= 1) { m = x; break; }
				methods[(type, name)] = m;
			}
			if (m == null) return false;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (Exception x)
			{
				Report(x);
			}
			return true;
		}

		internal static void Report(Exception x)
		{
			if (x is TargetInvocationException && x.InnerException != null) x = x.InnerException;
			errors.Add(x.ToString());
			Console.Error.WriteLine(x);
			Application.Log(x.GetType().Name + ": " + x.Message, x.StackTrace, LogType.Exception);
		}

		public static void Frame(float dt = 0.05f)
		{
			inFrame = true;
			WWW.Collect();
			Input.BeginFrame();
			now += dt;
			frameCount++;
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.started && m.on && !m.destroyed)
				{
					m.started = true;
					Call(m, "Start");
				}
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.started && m.on && !m.destroyed) Call(m, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
				if (!c.done && c.frame != frameCount && c.Ready) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation v in invokes.ToArray())
			{
				if (!v.owner) invokes.Remove(v);
				if (!invokes.Contains(v) || now + 1e-6 < v.next) continue;
				if (v.rate > 0) v.next += v.rate;
				else invokes.Remove(v);
				Call(v.owner, v.method);
			}
			if (onFrame != null)
				foreach (Action<float> a in onFrame.GetInvocationList())
					try { a(dt); } catch (Exception x) { Report(x); }
			Input.EndFrame();
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				Kill(o, true);
			}
			if (pendingScene != null)
			{
				string s = pendingScene;
				pendingScene = null;
				SceneManager.Load(s);
			}
			inFrame = false;
		}

		// A message to every enabled script, as Unity sends OnApplicationPause when the phone puts the app in the background and back.
		public static void SendToAll(string method, object arg)
		{
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (m.on && !m.destroyed) Call(m, method, arg);
		}

		public static void Run(float seconds, float step = 0.05f)
		{
			double end = now + seconds - 1e-6;
			while (now < end) Frame(step);
		}

		// Destroys a whole object (with its children) or one component; with callbacks, OnDisable and OnDestroy run first.
		internal static void Kill(Object o, bool callbacks)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				Transform p = g.transform.parent_;
				if (p != null) p.children.Remove(g.transform);
				KillTree(g, callbacks);
			}
			else if (!(o is Component c)) o.destroyed = true;
			else if (!(c is Transform))
			{
				KillComponent(c, callbacks);
				c.go.comps.Remove(c);
			}
		}

		static void KillTree(GameObject g, bool callbacks)
		{
			foreach (Transform ch in g.transform.children.ToArray()) KillTree(ch.gameObject, callbacks);
			foreach (Component c in g.comps.ToArray()) KillComponent(c, callbacks);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void KillComponent(Component c, bool callbacks)
		{
			if (c is MonoBehaviour m)
			{
				if (callbacks && m.on) Call(m, "OnDisable");
				if (callbacks && m.awoken) Call(m, "OnDestroy");
				m.on = false;
				behaviours.Remove(m);
			}
			c.destroyed = true;
		}

		// For tests: everything goes at once without callbacks; PlayerPrefs, log listeners and the Facebook login are cleared too. onFrame is kept.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) KillTree(g, false);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			errors.Clear();
			pendingScene = null;
			SceneManager.active = null;
			now = 0;
			frameCount = 0;
			inFrame = false;
			Input.Clear();
			WWW.pending.Clear();
			Application.ClearLog();
			PlayerPrefs.DeleteAll();
			Facebook.Unity.AccessToken.CurrentAccessToken = null;
		}
	}
}
