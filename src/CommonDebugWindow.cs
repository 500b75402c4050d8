using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The debug log window: keeps the messages (each also written with Debug.Log) until the server asks
/// for them, and times named stretches when the stop watch is enabled.
/// </summary>
public class CommonDebugWindow : MonoSingleton<CommonDebugWindow>
{
	private List<string> messages = new List<string>();
	private Dictionary<string, float> watches = new Dictionary<string, float>();
	private bool debugMode;

	public bool enableStopWatch;

	public void AddMessage(string message)
	{
		messages.Add(string.Format("[{0:0.000}] {1}", Time.realtimeSinceStartup, message));
		Debug.Log(message);
	}

	/// <summary>Follows the protocol manager's debug mode: the window is shown only in debug mode.</summary>
	public void DebugModeSetting()
	{
		debugMode = MonoSingleton<ProtocolManager>.instance.debugMode;
		gameObject.SetActive(debugMode);
	}

	/// <summary>The kept messages as one text; the log is emptied.</summary>
	public string FlushLogText()
	{
		var sb = new StringBuilder();
		foreach (var m in messages) sb.AppendLine(m);
		messages.Clear();
		return sb.ToString();
	}

	/// <summary>Starts the stop watch of that name (when enabled); the lap from an earlier start is logged.</summary>
	public void StartSW(string name)
	{
		if (!enableStopWatch) return;
		float start;
		if (watches.TryGetValue(name, out start)) AddMessage(string.Format("SW {0}: {1:0.000}s", name, Time.realtimeSinceStartup - start));
		watches[name] = Time.realtimeSinceStartup;
	}
}
