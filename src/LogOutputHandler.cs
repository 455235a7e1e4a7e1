using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogOutputHandler : MonoBehaviour
{
	/// <summary>
	/// Kept as a field, but it is rewritten on every message before use.
	/// </summary>
	string level = string.Empty;

	public void OnEnable()
	{
		// Hook in to the log event while both in Editor and as Mono app
		Application.logMessageReceived += HandleLog;
	}

	public void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

	/// <summary>
	/// Handle the Application log and send it to the API
	/// </summary>
	/// <param name="logString">Log string.</param>
	/// <param name="stackTrace">Stack trace.</param>
	/// <param name="type">Type.</param>
	public void HandleLog(string logString, string stackTrace, LogType type)
	{
		level = type.ToString();

		// Exact matches of these messages are dropped so they are never sent; any change in
		// wording lets them through again.
		if (logString == "Building GPG services, implicitly attempts silent auth") return;
		if (logString == "Initializing Google Analytics Android Tracker.") return;
		if (logString == "Initializing Google Analytics 0.2.") return;
		if (logString == "Initializing Google Analytics iOS Tracker.") return;
		if (logString == "Using Facebook Unity SDK v7.9.4 with FBiOSSDK/4.17.0") return;
		if (logString == "DontDestroyOnLoad only work for root GameObjects or components on root GameObjects.") return;
		if (logString == "Skipped rendering frame because GfxDevice is in invalid state (device lost)") return;
		

		if (logString == "Stale touch detected!") return;
		if (logString == "Animator.GotoState: State could not be found") return;

		// Nothing at all is sent from devices reporting this model.
		if (SystemInfo.deviceModel == "MacBookPro11,1")
		{
			return;
		}




		Api.instance.sendLog(level, logString, stackTrace, SystemInfo.deviceModel);


	}
}
