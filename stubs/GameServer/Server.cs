// Stand-in for the game's server (app/cdn.gameserver.example): a minimal HTTP/1.1 proxy-server on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	/// <summary>
	/// Clients use it as their HTTP proxy, so requests come with absolute targets
	/// ("POST http://app.gameserver.example/game/auth/version/ HTTP/1.1"); origin-form targets use the Host header.
	/// </summary>
	public class Server
	{
		TcpListener listener;
		public readonly Api api = new Api();
		public readonly Chat chat = new Chat();
		public int Port { get; private set; }

		public Server()
		{
			chat.onMessage = api.OnChatMessage;
			chat.onMessage += api.OnGuildChat;
			chat.onRead = api.OnGuildChatRead;
		}

		public void Start(int port = 0)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(AcceptLoop);
		}

		public void Stop()
		{
			chat.CloseAll();
			if (listener != null)
			{
				listener.Stop();
				listener = null;
			}
		}

		async Task AcceptLoop()
		{
			var l = listener;
			while (true)
			{
				TcpClient client;
				try
				{
					client = await l.AcceptTcpClientAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			try
			{
				using (client)
				using (var net = client.GetStream())
				{
					var input = new BufferedStream(net);
					while (true)
					{
						string line = ReadLine(input);
						if (line == null) return;
						if (line.Length == 0) continue;
						string[] parts = line.Split(' ');
						if (parts.Length < 2) return;
						var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						string h;
						while (!string.IsNullOrEmpty(h = ReadLine(input)))
						{
							int c = h.IndexOf(':');
							if (c > 0) headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
						}
						string v;
						if (headers.TryGetValue("Expect", out v) && v.StartsWith("100", StringComparison.Ordinal))
						{
							Write(net, "HTTP/1.1 100 Continue\r\n\r\n", null);
						}
						byte[] body = ReadBody(input, headers);
						if (parts[0] == "CONNECT")
						{
							// Plain tunnels (ws:// through the proxy) go on as HTTP on this connection; no TLS here.
							if (parts[1].EndsWith(":443", StringComparison.Ordinal))
							{
								Reply(net, 502, "text/plain", Encoding.UTF8.GetBytes("no TLS tunnels"), false);
								return;
							}
							Write(net, "HTTP/1.1 200 Connection established\r\n\r\n", null);
							continue;
						}
						Uri uri;
						string target = parts[1];
						if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || uri.Scheme == "file")
						{
							string host = headers.TryGetValue("Host", out v) ? v : "app.gameserver.example";
							uri = new Uri("http://" + host + target);
						}
						if (headers.TryGetValue("Upgrade", out v) && v.Equals("websocket", StringComparison.OrdinalIgnoreCase))
						{
							chat.Serve(new Duplex(input, net), headers, uri);
							return;
						}
						bool keep = !(headers.TryGetValue("Connection", out v) || headers.TryGetValue("Proxy-Connection", out v)) || !v.Equals("close", StringComparison.OrdinalIgnoreCase);
						int status;
						string type;
						byte[] answer = Answer(parts[0], uri, body, out status, out type);
						Reply(net, status, type, answer, keep);
						if (!keep) return;
					}
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
			{
			}
		}

		/// <summary>Routes one request by host: the API, the CDN, or 404.</summary>
		byte[] Answer(string method, Uri uri, byte[] body, out int status, out string type)
		{
			status = 200;
			type = "application/octet-stream";
			string path = uri.AbsolutePath;
			const string root = "/game/";
			if (uri.Host.StartsWith("cdn.", StringComparison.Ordinal))
			{
				string name = path.StartsWith(root, StringComparison.Ordinal) ? path.Substring(root.Length) : path.TrimStart('/');
				return Cdn.Get(name, out type);
			}
			if (uri.Host.StartsWith("app.", StringComparison.Ordinal) && path.StartsWith(root, StringComparison.Ordinal))
			{
				string url = path.Substring(root.Length);
				if (url.StartsWith("static/", StringComparison.Ordinal))
				{
					type = "text/html";
					return Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(url) + "</body></html>");
				}
				string session = null;
				foreach (string pair in uri.Query.TrimStart('?').Split('&'))
				{
					if (pair.StartsWith("session=", StringComparison.Ordinal)) session = Uri.UnescapeDataString(pair.Substring(8));
				}
				type = "application/x-msgpack";
				return api.Handle(url, session, body);
			}
			status = 404;
			type = "text/plain";
			return Encoding.UTF8.GetBytes("not served: " + uri);
		}

		static void Reply(Stream s, int status, string type, byte[] body, bool keep)
		{
			string reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Gateway";
			Write(s, string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: {4}\r\n\r\n",
				status, reason, type, body.Length, keep ? "keep-alive" : "close"), body);
		}

		static void Write(Stream s, string head, byte[] body)
		{
			byte[] h = Encoding.ASCII.GetBytes(head);
			s.Write(h, 0, h.Length);
			if (body != null) s.Write(body, 0, body.Length);
			s.Flush();
		}

		static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
		{
			string v;
			var ms = new MemoryStream();
			if (headers.TryGetValue("Transfer-Encoding", out v) && v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				while (true)
				{
					string size = ReadLine(s) ?? "0";
					int semi = size.IndexOf(';');
					int n = Convert.ToInt32(semi >= 0 ? size.Substring(0, semi) : size, 16);
					if (n == 0)
					{
						while (!string.IsNullOrEmpty(ReadLine(s))) { }
						break;
					}
					Copy(s, ms, n);
					ReadLine(s);
				}
			}
			else if (headers.TryGetValue("Content-Length", out v))
			{
				Copy(s, ms, long.Parse(v));
			}
			return ms.ToArray();
		}

		static void Copy(Stream s, Stream to, long n)
		{
			var buf = new byte[8192];
			while (n > 0)
			{
				int r = s.Read(buf, 0, (int)Math.Min(buf.Length, n));
				if (r <= 0) throw new IOException("body cut short");
				to.Write(buf, 0, r);
				n -= r;
			}
		}

		static string ReadLine(Stream s)
		{
			var sb = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) >= 0)
			{
				if (b == '\n') return sb.ToString().TrimEnd('\r');
				sb.Append((char)b);
			}
			return sb.Length > 0 ? sb.ToString() : null;
		}
	}

	/// <summary>Reads through the connection's buffer, writes straight to the socket (for the WebSocket).</summary>
	class Duplex : Stream
	{
		readonly Stream input, output;
		public Duplex(Stream input, Stream output) { this.input = input; this.output = output; }
		public override bool CanRead => true;
		public override bool CanSeek => false;
		public override bool CanWrite => true;
		public override long Length => throw new NotSupportedException();
		public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
		public override void Flush() { output.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return input.Read(buffer, offset, count); }
		public override void Write(byte[] buffer, int offset, int count) { output.Write(buffer, offset, count); }
		public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken ct) { return input.ReadAsync(buffer, offset, count, ct); }
		public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken ct = default) { return input.ReadAsync(buffer, ct); }
		public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken ct) { return output.WriteAsync(buffer, offset, count, ct); }
		public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken ct = default) { return output.WriteAsync(buffer, ct); }
		public override Task FlushAsync(CancellationToken ct) { return output.FlushAsync(ct); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
