// Stand-in for Unity's UnityEngine.Application, SystemInfo, Debug and Input: settable platform facts, the log event, keys pressed by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum SystemLanguage { Arabic, Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Turkish, Unknown }
	public enum KeyCode { None, Backspace, Return, Escape, Space }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Unity's systemLanguage and platform report the running device and cannot be set; here
		/// they are plain fields that start as English and Android whatever the machine is.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-standin-data")).FullName;
		public static int targetFrameRate = -1;
		public static string lastOpenedURL;

		public static void OpenURL(string url) { lastOpenedURL = url; }

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			try
			{
				if (logMessageReceived != null) logMessageReceived(condition, stackTrace ?? "", type);
			}
			catch (Exception x)
			{
				Console.Error.WriteLine(x);
			}
		}

		internal static void ClearLog() { logMessageReceived = null; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed text, unlike Unity, which reports the device's model.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
	}

	public static class Debug
	{
		public static bool echo;

		static void Send(object message, LogType type)
		{
			string s = message == null ? "Null" : message.ToString();
			if (echo) Console.WriteLine(type + ": " + s);
			Application.Log(s, "", type);
		}

		public static void Log(object message) { Send(message, LogType.Log); }
		public static void LogWarning(object message) { Send(message, LogType.Warning); }
		public static void LogError(object message) { Send(message, LogType.Error); }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		// The key counts as pressed during the next frame.
		public static void PressKey(KeyCode key) { pressed.Add(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void BeginFrame()
		{
			down.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void EndFrame() { down.Clear(); }

		internal static void Clear()
		{
			pressed.Clear();
			down.Clear();
		}
	}
}
