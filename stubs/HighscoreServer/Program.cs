// Stand-in for the game's online highscore server (http://highscores.example/InfiniteVelocity/),
// which cannot be had here. Scores are kept in memory only. Written from what
// src/Scripts/Highscores.cs sends and reads (GetRank.php, SubmitScore.php, GetRankRange.php).
// Start: dotnet run --project stubs/HighscoreServer -- PORT   (PORT defaults to 8731)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

class Program {
	class Entry {
		public string Username;
		public int Score;
	}

	// track -> device id -> that device's best score on the track
	static readonly Dictionary<string, Dictionary<string, Entry>> Tracks = new Dictionary<string, Dictionary<string, Entry>>();
	static readonly object Gate = new object();

	static int Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.Out.WriteLine("listening on 127.0.0.1:" + port);
		Console.Out.Flush();
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			Task.Run(() => Handle(client));
		}
	}

	static void Handle(TcpClient client) {
		using (client) {
			try {
				NetworkStream stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.UTF8);
				string requestLine = reader.ReadLine();
				string line;
				while ((line = reader.ReadLine()) != null && line.Length > 0) { }
				string[] parts = (requestLine ?? "").Split(' ');
				(int status, string type, byte[] body) response;
				if (parts.Length != 3) {
					response = Text(400, "bad request line");
				} else {
					response = Dispatch(parts[1]);
				}
				string reason = response.status switch { 200 => "OK", 400 => "Bad Request", _ => "Not Found" };
				string head = "HTTP/1.1 " + response.status + " " + reason + "\r\nContent-Type: " + response.type
					+ "\r\nContent-Length: " + response.body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes(head);
				stream.Write(headBytes, 0, headBytes.Length);
				stream.Write(response.body, 0, response.body.Length);
			} catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) {
			}
		}
	}

	static bool TryInt(string text, out int value) {
		return int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
	}

	static (int, string, byte[]) Text(int status, string body) {
		return (status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(body));
	}

	// target is "/InfiniteVelocity/X.php?..." or, through a proxy setting, "http://host/InfiniteVelocity/X.php?..."
	static (int, string, byte[]) Dispatch(string target) {
		int q = target.IndexOf('?');
		string path = q < 0 ? target : target.Substring(0, q);
		int scheme = path.IndexOf("://");
		if (scheme >= 0) {
			int slash = path.IndexOf('/', scheme + 3);
			path = slash < 0 ? "/" : path.Substring(slash);
		}
		var query = new Dictionary<string, string>();
		foreach (string pair in (q < 0 ? "" : target.Substring(q + 1)).Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int eq = pair.IndexOf('=');
			query[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		query.TryGetValue("Track", out string track);
		query.TryGetValue("DeviceID", out string device);
		switch (path.Substring(path.LastIndexOf('/') + 1)) {
		case "GetRank.php":
			if (track == null || device == null)
				return Text(400, "DeviceID and Track are required");
			lock (Gate) {
				if (!Tracks.TryGetValue(track, out var scores) || !scores.TryGetValue(device, out Entry best))
					return Text(200, "NAK");
				return Text(200, (1 + scores.Values.Count(e => e.Score > best.Score)).ToString(CultureInfo.InvariantCulture));
			}
		case "SubmitScore.php":
			if (track == null || device == null || !query.TryGetValue("Username", out string username) || !query.TryGetValue("Score", out string scoreText)
					|| !TryInt(scoreText, out int score))
				return Text(400, "Username, integer Score, DeviceID and Track are required");
			lock (Gate) {
				if (!Tracks.TryGetValue(track, out var scores))
					Tracks[track] = scores = new Dictionary<string, Entry>();
				if (!scores.TryGetValue(device, out Entry best) || score > best.Score)
					scores[device] = new Entry { Username = username, Score = score };
			}
			return Text(200, "ACK");
		case "GetRankRange.php":
			if (track == null || !query.TryGetValue("From", out string fromText) || !query.TryGetValue("To", out string toText)
					|| !TryInt(fromText, out int from) || !TryInt(toText, out int to))
				return Text(400, "integer From and To and Track are required");
			Entry[] ranked;
			lock (Gate) {
				ranked = Tracks.TryGetValue(track, out var scores) ? scores.Values.OrderByDescending(e => e.Score).ToArray() : new Entry[0];
			}
			var buffer = new MemoryStream();
			using (XmlWriter xml = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) })) {
				xml.WriteStartDocument();
				xml.WriteStartElement("Highscores");
				for (long rank = Math.Max(1L, (long)from + 1); rank <= to && rank <= ranked.Length; rank++) {
					xml.WriteStartElement("Entry");
					xml.WriteElementString("username", ranked[rank - 1].Username);
					xml.WriteElementString("score", ranked[rank - 1].Score.ToString(CultureInfo.InvariantCulture));
					xml.WriteElementString("rank", rank.ToString(CultureInfo.InvariantCulture));
					xml.WriteEndElement();
				}
				xml.WriteEndElement();
				xml.WriteEndDocument();
			}
			return (200, "text/xml; charset=utf-8", buffer.ToArray());
		default:
			return Text(404, "no such script: " + path);
		}
	}
}
