// Stand-in for the Unity socket.io component (SocketIO namespace: SocketIOComponent, SocketIOEvent) and its JSONObject.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>A flat JSON object of string fields, as the chat's events carry.</summary>
public class JSONObject
{
	readonly Dictionary<string, string> fields = new Dictionary<string, string>();

	public JSONObject()
	{
	}

	public JSONObject(Dictionary<string, string> dic)
	{
		foreach (var kv in dic) fields[kv.Key] = kv.Value;
	}

	/// <summary>Sets field to the value of NAME when the object holds it; leaves it unchanged otherwise.</summary>
	public bool GetField(ref string field, string name)
	{
		string v;
		if (!fields.TryGetValue(name, out v)) return false;
		field = v;
		return true;
	}

	/// <summary>Reads a JSON object; strings are kept as they are, other values as their JSON text.</summary>
	public static JSONObject Parse(JsonElement e)
	{
		var o = new JSONObject();
		if (e.ValueKind == JsonValueKind.Object)
		{
			foreach (var p in e.EnumerateObject()) o.fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
		}
		return o;
	}

	/// <summary>The JSON text; string values are written as they are (as the component does: callers escape quotes themselves).</summary>
	public override string ToString()
	{
		var sb = new StringBuilder("{");
		foreach (var kv in fields) sb.Append(sb.Length > 1 ? "," : "").Append('"').Append(kv.Key).Append("\":\"").Append(kv.Value).Append('"');
		return sb.Append('}').ToString();
	}
}

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name;
		public JSONObject data;

		public SocketIOEvent(string name, JSONObject data = null)
		{
			this.name = name;
			this.data = data;
		}

		public override string ToString()
		{
			return string.Format("[SocketIOEvent: name={0}, data={1}]", name, data);
		}
	}

	/// <summary>
	/// A socket.io client (Engine.IO 4 text packets over a WebSocket, through HTTP_PROXY when set). The socket runs
	/// on its own thread; events received are handed to their handlers in Update, on the game's thread, as the
	/// component does. "connect" comes once the namespace is joined, "close" when the socket ends, "error" when it fails.
	/// </summary>
	public class SocketIOComponent : MonoBehaviour
	{
		public string url;

		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
		ClientWebSocket ws;
		CancellationTokenSource cancel;
		volatile bool connected;

		public bool IsConnected { get { return connected; } }

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (!handlers.TryGetValue(ev, out list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
			list.Add(callback);
		}

		public void Connect()
		{
			if (ws != null && (ws.State == WebSocketState.Open || ws.State == WebSocketState.Connecting)) return;
			ws = new ClientWebSocket();
			string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy");
			if (!string.IsNullOrEmpty(proxy)) ws.Options.Proxy = new WebProxy(proxy);
			cancel = new CancellationTokenSource();
			var socket = ws;
			var token = cancel.Token;
			Task.Run(() => Run(socket, token));
		}

		public void Emit(string ev)
		{
			Send("42" + JsonSerializer.Serialize(new object[] { ev }));
		}

		public void Emit(string ev, JSONObject data)
		{
			Send("42[" + JsonSerializer.Serialize(ev) + "," + data + "]");
		}

		public void Close()
		{
			if (ws == null) return;
			Send("41");
			connected = false;
			cancel.Cancel();
			try { ws.Abort(); } catch (Exception) { }
			ws = null;
			received.Enqueue(new SocketIOEvent("close"));
		}

		void Update()
		{
			SocketIOEvent e;
			while (received.TryDequeue(out e))
			{
				List<Action<SocketIOEvent>> list;
				if (!handlers.TryGetValue(e.name, out list)) continue;
				foreach (var h in list.ToArray()) h(e);
			}
		}

		void OnDestroy()
		{
			Close();
		}

		void Send(string text)
		{
			var socket = ws;
			if (socket == null || socket.State != WebSocketState.Open) return;
			byte[] b = Encoding.UTF8.GetBytes(text);
			lock (socket) socket.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		async Task Run(ClientWebSocket socket, CancellationToken token)
		{
			try
			{
				await socket.ConnectAsync(new Uri(url), token);
				var buf = new byte[8192];
				var msg = new System.IO.MemoryStream();
				while (socket.State == WebSocketState.Open && !token.IsCancellationRequested)
				{
					var r = await socket.ReceiveAsync(new ArraySegment<byte>(buf), token);
					if (r.MessageType == WebSocketMessageType.Close) break;
					msg.Write(buf, 0, r.Count);
					if (!r.EndOfMessage) continue;
					string p = Encoding.UTF8.GetString(msg.ToArray());
					msg.SetLength(0);
					Packet(p);
				}
			}
			catch (Exception ex)
			{
				if (!token.IsCancellationRequested) received.Enqueue(new SocketIOEvent("error", new JSONObject(new Dictionary<string, string> { { "message", ex.Message } })));
			}
			if (!token.IsCancellationRequested)
			{
				connected = false;
				received.Enqueue(new SocketIOEvent("close"));
			}
		}

		/// <summary>One Engine.IO packet: open (0) -> join the namespace (40); ping (2) -> pong (3); 40 -> connect; 42 -> the event.</summary>
		void Packet(string p)
		{
			if (p.StartsWith("0")) Send("40");
			else if (p == "2") Send("3");
			else if (p.StartsWith("40"))
			{
				connected = true;
				received.Enqueue(new SocketIOEvent("connect"));
			}
			else if (p.StartsWith("42"))
			{
				using (var doc = JsonDocument.Parse(p.Substring(2)))
				{
					var arr = doc.RootElement;
					var data = arr.GetArrayLength() > 1 ? JSONObject.Parse(arr[1]) : null;
					received.Enqueue(new SocketIOEvent(arr[0].GetString(), data));
				}
			}
			else if (p.StartsWith("41") || p == "1")
			{
				connected = false;
				received.Enqueue(new SocketIOEvent("close"));
			}
		}
	}
}
