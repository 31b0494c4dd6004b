// A plain stand-in for the game's server, written for this project. It speaks the client's protocol
// (src/GameServer.cs) over TLS on localhost: "spec:deflate", "ping"/"pong",
// "<seq>:<method>[:<json>]" lines and "<seq>:z<len>:<zlib>" frames both ways, "u:<json>" pushes.
// Each method is answered with the reply kept for it in replies.json; tests can replace replies,
// read the requests received, push updates and drop or refuse connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStandIn {

public class Server {
	public const string Host = "localhost";
	public const int DefaultPort = 10443;
	/// <summary>Replies of at least this many characters are sent z-framed to a client that asked for deflate.</summary>
	public const int DeflateThreshold = 300;
	public const string UnknownMethodReply = "{\"status\":\"error\",\"error\":\"UnknownMethod\"}";

	/// <summary>The data files, copied beside the assembly. Runs set SSL_CERT_FILE to CertificatePath.</summary>
	public static string Dir => AppContext.BaseDirectory;
	public static string CertificatePath => Path.Combine(Dir, "localhost.pem");
	public static string KeyPath => Path.Combine(Dir, "localhost.key");
	public static string RepliesPath => Path.Combine(Dir, "replies.json");

	readonly object gate = new object();
	readonly Dictionary<string, string> fileReplies;
	readonly Dictionary<string, string> replies = new Dictionary<string, string>();
	readonly List<(string method, string json)> requests = new List<(string, string)>();
	readonly List<Connection> connections = new List<Connection>();
	readonly List<TcpListener> listeners = new List<TcpListener>();
	X509Certificate2 certificate;
	volatile bool running;
	int port;

	/// <summary>Port 0 picks a free port; Port tells which after Start.</summary>
	public Server(int port = DefaultPort) {
		this.port = port;
		fileReplies = LoadReplies(RepliesPath);
		ResetReplies();
	}

	public int Port => port;
	/// <summary>Logs each request and reply line (to Log, the console by default).</summary>
	public bool Verbose { get; set; }
	public Action<string> Log { get; set; } = Console.WriteLine;
	/// <summary>While set, new connections are closed at once.</summary>
	public bool Refuse { get; set; }
	public int ConnectionCount { get { lock (gate) return connections.Count; } }

	public void Start() {
		if (running) return;
		certificate ??= LoadCertificate();
		var v4 = new TcpListener(IPAddress.Loopback, port);
		v4.Start();
		port = ((IPEndPoint)v4.LocalEndpoint).Port;
		listeners.Add(v4);
		// "localhost" may resolve to ::1 first; listen there too when the machine has it.
		if (Socket.OSSupportsIPv6) {
			try { var v6 = new TcpListener(IPAddress.IPv6Loopback, port); v6.Start(); listeners.Add(v6); } catch (SocketException) {}
		}
		running = true;
		foreach (var l in listeners) Task.Factory.StartNew(() => AcceptLoop(l), TaskCreationOptions.LongRunning);
		Say($"[server] listening on {Host}:{port}");
	}

	public void Stop() {
		running = false;
		foreach (var l in listeners) l.Stop();
		listeners.Clear();
		DropConnections();
	}

	public void SetReply(string method, string json) { lock (gate) replies[method] = Compact(json); }

	/// <summary>Back to the replies of replies.json.</summary>
	public void ResetReplies() { lock (gate) { replies.Clear(); foreach (var kv in fileReplies) replies[kv.Key] = kv.Value; } }

	public string GetReply(string method) {
		lock (gate) {
			if (replies.TryGetValue(method, out var json)) return json;
			if (method == "which_socket_server") return "{\"status\":\"ok\",\"host\":\"" + Host + "\",\"port\":" + port + "}";
			return UnknownMethodReply;
		}
	}

	/// <summary>Requests received, in arrival order; json is "" when the request had none.</summary>
	public IReadOnlyList<(string method, string json)> Requests { get { lock (gate) return requests.ToArray(); } }
	public void ClearRequests() { lock (gate) requests.Clear(); }

	/// <summary>Sends "u:&lt;json&gt;" to every connected client (z-framed where the client asked for deflate).</summary>
	public void Push(string json) {
		json = Compact(json);
		Connection[] all;
		lock (gate) all = connections.ToArray();
		foreach (var c in all) if (c.Stream != null) Send(c, "u", json);
	}

	/// <summary>Closes every client socket; the client sees a disconnect and may reconnect.</summary>
	public void DropConnections() {
		Connection[] all;
		lock (gate) { all = connections.ToArray(); connections.Clear(); }
		foreach (var c in all) c.Close();
	}

	void AcceptLoop(TcpListener listener) {
		while (running) {
			TcpClient client;
			try { client = listener.AcceptTcpClient(); } catch (Exception) { break; }
			if (Refuse || !running) { Say("[server] refused a connection"); client.Close(); continue; }
			var c = new Connection { Client = client };
			lock (gate) connections.Add(c);
			Task.Factory.StartNew(() => Serve(c), TaskCreationOptions.LongRunning);
		}
	}

	void Serve(Connection c) {
		try {
			var ssl = new SslStream(c.Client.GetStream(), false);
			ssl.AuthenticateAsServer(new SslServerAuthenticationOptions {
				ServerCertificate = certificate,
				EnabledSslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Tls13,
				ClientCertificateRequired = false,
			});
			c.Stream = ssl;
			Say($"[server] client connected ({ssl.SslProtocol})");
			byte[] buf = new byte[16384], acc = new byte[16384];
			int count = 0, read;
			while ((read = ssl.Read(buf, 0, buf.Length)) > 0) {
				if (count + read > acc.Length) Array.Resize(ref acc, Math.Max(acc.Length * 2, count + read));
				Buffer.BlockCopy(buf, 0, acc, count, read);
				count += read;
				int used;
				while (count > 0 && (used = ParseOne(c, acc, count)) > 0) {
					Buffer.BlockCopy(acc, used, acc, 0, count - used);
					count -= used;
				}
			}
			Say("[server] client disconnected");
		} catch (Exception e) {
			if (running && !c.Closed) Say("[server] connection ended: " + e.Message);
		} finally {
			lock (gate) connections.Remove(c);
			c.Close();
		}
	}

	/// <summary>Handles the first whole frame in b[0..n) and returns its length, or 0 while it is incomplete.</summary>
	int ParseOne(Connection c, byte[] b, int n) {
		int i = 0;
		while (i < n && b[i] >= '0' && b[i] <= '9') i++;
		if (i > 0 && i + 1 < n && b[i] == ':' && b[i + 1] == 'z') {
			int j = i + 2;
			while (j < n && b[j] >= '0' && b[j] <= '9') j++;
			if (j == n) return 0;
			if (b[j] == ':' && j > i + 2) {
				int len = int.Parse(Encoding.ASCII.GetString(b, i + 2, j - i - 2));
				int total = j + 1 + len;
				if (n < total) return 0;
				Request(c, Encoding.ASCII.GetString(b, 0, i), Encoding.UTF8.GetString(Inflate(b, j + 1, len)));
				return total;
			}
		}
		int nl = Array.IndexOf(b, (byte)'\n', 0, n);
		if (nl < 0) return 0;
		string line = Encoding.UTF8.GetString(b, 0, nl).TrimEnd('\r');
		if (line == "ping") { Say("[server] <- ping"); Write(c, Encoding.ASCII.GetBytes("pong\n")); }
		else if (line.StartsWith("spec:")) { c.Deflate = Array.IndexOf(line.Substring(5).Split(','), "deflate") >= 0; Say("[server] <- " + line); }
		else if (i > 0 && i < line.Length && line[i] == ':') Request(c, line.Substring(0, i), line.Substring(i + 1));
		else Say("[server] ignored: " + line);
		return nl + 1;
	}

	void Request(Connection c, string seq, string text) {
		int colon = text.IndexOf(':');
		string method = colon < 0 ? text : text.Substring(0, colon), json = colon < 0 ? "" : text.Substring(colon + 1);
		lock (gate) requests.Add((method, json));
		Say("[server] <- " + seq + ":" + (text.Length > 300 ? text.Substring(0, 300) + $"... ({text.Length} chars)" : text));
		Send(c, seq, GetReply(method));
	}

	void Send(Connection c, string prefix, string json) {
		bool z = c.Deflate && json.Length >= DeflateThreshold;
		Say("[server] -> " + prefix + ":" + (json.Length > 200 ? json.Substring(0, 200) + $"... ({json.Length} chars{(z ? ", z-framed" : "")})" : json));
		if (!z) { Write(c, Encoding.UTF8.GetBytes(prefix + ":" + json + "\n")); return; }
		byte[] zipped = Deflate(Encoding.UTF8.GetBytes(json)), head = Encoding.ASCII.GetBytes(prefix + ":z" + zipped.Length + ":");
		byte[] frame = new byte[head.Length + zipped.Length];
		Buffer.BlockCopy(head, 0, frame, 0, head.Length);
		Buffer.BlockCopy(zipped, 0, frame, head.Length, zipped.Length);
		Write(c, frame);
	}

	void Write(Connection c, byte[] bytes) {
		try { lock (c) { c.Stream.Write(bytes, 0, bytes.Length); c.Stream.Flush(); } }
		catch (Exception e) { Say("[server] write failed: " + e.Message); c.Close(); }
	}

	public static byte[] Deflate(byte[] data) {
		var ms = new MemoryStream();
		using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(data, 0, data.Length);
		return ms.ToArray();
	}

	public static byte[] Inflate(byte[] data, int offset, int count) {
		using var z = new ZLibStream(new MemoryStream(data, offset, count), CompressionMode.Decompress);
		var ms = new MemoryStream();
		z.CopyTo(ms);
		return ms.ToArray();
	}

	/// <summary>One line of JSON: replies must hold no newline, which ends an unframed reply.</summary>
	public static string Compact(string json) {
		try {
			using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			return Compact(doc.RootElement);
		} catch (JsonException) {
			return json.Replace("\r", " ").Replace("\n", " ");
		}
	}

	static string Compact(JsonElement e) {
		var ms = new MemoryStream();
		using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) e.WriteTo(w);
		return Encoding.UTF8.GetString(ms.ToArray());
	}

	static Dictionary<string, string> LoadReplies(string path) {
		var d = new Dictionary<string, string>();
		using var doc = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
		foreach (var p in doc.RootElement.EnumerateObject()) d[p.Name] = Compact(p.Value);
		return d;
	}

	static X509Certificate2 LoadCertificate() {
		// Re-imported through PKCS#12 so the key is usable by SslStream on every platform.
		using var pem = X509Certificate2.CreateFromPemFile(CertificatePath, KeyPath);
		return X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null);
	}

	void Say(string s) { if (Verbose) Log?.Invoke(s); }

	class Connection {
		public TcpClient Client;
		public SslStream Stream;
		public volatile bool Deflate, Closed;
		public void Close() {
			if (Closed) return;
			Closed = true;
			try { Client.Client.Shutdown(SocketShutdown.Both); } catch (Exception) {}
			try { Client.Close(); } catch (Exception) {}
		}
	}
}

}
