// Stand-in for the game's chat server (socket.io on chat.gameserver.example): rooms that pass each message on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Socket.IO over a WebSocket (Engine.IO 4, or 3 when the query says EIO=3). Events are "PREFIX NAME" as the
	/// client sends them: "g connected" {uid, gid}, "mb connected" {uid, host_uid}, "p connected" / "p lconnected"
	/// {uid, cuid} join the room of that key and are answered "PREFIX connected"; "PREFIX message" {text, stamp}
	/// goes to everyone in the room (the sender too) as "PREFIX message" {uid, text, stamp, date};
	/// "PREFIX reset unread" hands the room and the member on (onRead); "PREFIX disconnect" leaves the room. Other events
	/// are only logged.
	/// </summary>
	public class Chat
	{
		class Client
		{
			public WebSocket ws;
			public string room, uid = "0";
			public readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
		}

		readonly object gate = new object();
		readonly List<Client> clients = new List<Client>();
		/// <summary>Each event received: "name json-data" (for tests).</summary>
		public readonly List<string> events = new List<string>();
		public int pingInterval = 25000;
		/// <summary>Called with the room and each message passed on (the server keeps personal chats' logs).</summary>
		public Action<string, Dictionary<string, string>> onMessage;
		/// <summary>"PREFIX reset unread": the room (key) and uid of the member who has read its messages.</summary>
		public Action<string, string> onRead;

		public void Serve(Stream stream, Dictionary<string, string> headers, Uri uri)
		{
			string key;
			headers.TryGetValue("Sec-WebSocket-Key", out key);
			string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Flush();
			var c = new Client { ws = WebSocket.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30)) };
			bool v3 = uri.Query.Contains("EIO=3");
			lock (gate) clients.Add(c);
			try
			{
				string sid = Guid.NewGuid().ToString("N");
				Send(c, "0" + JsonSerializer.Serialize(new Dictionary<string, object> { { "sid", sid }, { "upgrades", new string[0] }, { "pingInterval", pingInterval }, { "pingTimeout", 20000 }, { "maxPayload", 1000000 } }));
				if (v3) Send(c, "40");
				else _ = Ping(c);
				var buf = new byte[8192];
				var msg = new MemoryStream();
				while (c.ws.State == WebSocketState.Open)
				{
					var r = c.ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None).Result;
					if (r.MessageType == WebSocketMessageType.Close) break;
					msg.Write(buf, 0, r.Count);
					if (!r.EndOfMessage) continue;
					string text = Encoding.UTF8.GetString(msg.ToArray());
					msg.SetLength(0);
					if (!Packet(c, text, sid)) break;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				lock (gate) clients.Remove(c);
				try { c.ws.Abort(); } catch (Exception) { }
			}
		}

		public void CloseAll()
		{
			Client[] all;
			lock (gate) all = clients.ToArray();
			foreach (var c in all)
			{
				try { c.ws.Abort(); } catch (Exception) { }
			}
		}

		async Task Ping(Client c)
		{
			while (c.ws.State == WebSocketState.Open)
			{
				await Task.Delay(pingInterval);
				Send(c, "2");
			}
		}

		/// <summary>One Engine.IO packet; false when the client closes.</summary>
		bool Packet(Client c, string p, string sid)
		{
			if (p == "1" || p.StartsWith("41", StringComparison.Ordinal)) return false;
			if (p.StartsWith("2", StringComparison.Ordinal)) Send(c, "3" + p.Substring(1));       // ping (EIO 3) -> pong
			else if (p.StartsWith("40", StringComparison.Ordinal)) Send(c, "40" + JsonSerializer.Serialize(new Dictionary<string, string> { { "sid", sid } }));
			else if (p.StartsWith("42", StringComparison.Ordinal))
			{
				string body = p.Substring(2);
				if (body.StartsWith("/", StringComparison.Ordinal)) body = body.Substring(body.IndexOf(',') + 1);
				body = body.TrimStart("0123456789".ToCharArray());
				using (var doc = JsonDocument.Parse(body))
				{
					var arr = doc.RootElement;
					string name = arr[0].GetString();
					var data = new Dictionary<string, string>();
					if (arr.GetArrayLength() > 1 && arr[1].ValueKind == JsonValueKind.Object)
					{
						foreach (var prop in arr[1].EnumerateObject())
						{
							data[prop.Name] = prop.Value.ValueKind == JsonValueKind.String ? prop.Value.GetString() : prop.Value.GetRawText();
						}
					}
					Event(c, name, data);
				}
			}
			return true;
		}

		void Event(Client c, string name, Dictionary<string, string> data)
		{
			lock (gate) events.Add(name + " " + JsonSerializer.Serialize(data));
			int space = name.IndexOf(' ');
			string prefix = space < 0 ? name : name.Substring(0, space);
			string what = space < 0 ? string.Empty : name.Substring(space + 1);
			string v;
			if (what == "connected" || what == "lconnected")
			{
				if (data.TryGetValue("uid", out v)) c.uid = v;
				string id = data.TryGetValue("gid", out v) ? v : data.TryGetValue("host_uid", out v) ? v : null;
				if (id == null && data.TryGetValue("cuid", out v))
				{
					id = string.CompareOrdinal(c.uid, v) < 0 ? c.uid + "-" + v : v + "-" + c.uid;
				}
				c.room = prefix + ":" + id;
				Emit(c, prefix + " connected", new Dictionary<string, string> { { "uid", c.uid } });
			}
			else if (what == "message" && c.room != null)
			{
				var outgoing = new Dictionary<string, string> { { "uid", c.uid }, { "text", data.TryGetValue("text", out v) ? v : string.Empty }, { "date", DateTime.Now.ToString("yyyy-M-d H:m:s", System.Globalization.CultureInfo.InvariantCulture) } };
				if (data.TryGetValue("stamp", out v)) outgoing["stamp"] = v;
				Client[] room;
				lock (gate) room = clients.Where(x => x.room == c.room).ToArray();
				foreach (var x in room) Emit(x, prefix + " message", outgoing);
				if (onMessage != null) onMessage(c.room, outgoing);
			}
			else if (what == "reset unread" && c.room != null)
			{
				if (onRead != null) onRead(c.room, c.uid);
			}
			else if (what == "disconnect")
			{
				c.room = null;
			}
		}

		void Emit(Client c, string name, Dictionary<string, string> data)
		{
			Send(c, "42" + JsonSerializer.Serialize(new object[] { name, data }));
		}

		void Send(Client c, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			c.sending.Wait();
			try
			{
				if (c.ws.State == WebSocketState.Open) c.ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			}
			catch (Exception)
			{
			}
			finally
			{
				c.sending.Release();
			}
		}
	}
}
