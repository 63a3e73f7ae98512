// Stand-in for the game's server: an HttpListener on 127.0.0.1 that answers the version, store and
// site files and every api that URL.cs names, for one user kept in memory (see HTTP contract).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class GameServer : IDisposable {
	/// <summary>Port it listens on (127.0.0.1).</summary>
	public int Port { get; private set; }
	/// <summary>The api address the version file hands out.</summary>
	public string ApiAddr => "http://127.0.0.1:" + Port + "/api/";
	/// <summary>The one user's state, changed by the api calls.</summary>
	public UserState State { get; private set; }
	/// <summary>What only the server knows, from data/world.json.</summary>
	public JsonObject World { get; private set; }
	/// <summary>Names of the apis called, in order.</summary>
	public readonly List<string> Calls = new List<string>();
	/// <summary>App versions the version file maps to ApiAddr (from Resources/ParameterLocal/version).</summary>
	public readonly List<string> AppVersions = new List<string>();

	static readonly JsonSerializerOptions json_ = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	readonly HttpListener listener_ = new HttpListener();
	readonly Dictionary<string, Func<Req, JsonObject>> apis_ = new Dictionary<string, Func<Req, JsonObject>>();
	readonly object lock_ = new object();
	/// <summary>Held while a call runs; take it to read State while the game is running.</summary>
	public object Lock => lock_;
	string lastKey_, lastAnswer_;

	/// <summary>Starts a server on the port (0: a free port), seeded from dataDir (default: the
	/// ServerData folder beside the program, else stubs/Server/data).</summary>
	public static GameServer Start(int port = 0, string dataDir = null) {
		if (port == 0) {
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
		}
		GameServer s = new GameServer(port, dataDir ?? FindPath("ServerData", "stubs/Server/data"));
		s.listener_.Prefixes.Add("http://127.0.0.1:" + port + "/");
		s.listener_.Start();
		new Thread(s.Loop) { IsBackground = true, Name = "GameServer" }.Start();
		return s;
	}

	GameServer(int port, string dataDir) {
		Port = port;
		State = new UserState(JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "user.json"))).AsObject());
		World = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "world.json"))).AsObject();
		string ver = FindPath("Resources/ParameterLocal/version.txt", "Resources/ParameterLocal/version");
		if (ver != null) {
			string text = File.ReadAllText(ver);
			AppVersions.Add(text);
			if (text.Trim() != text) AppVersions.Add(text.Trim());
		}
		if (AppVersions.Count == 0) AppVersions.Add("1.0.0");
		AddApis();
	}

	/// <summary>The first of the names found beside the program, in the current folder or in a folder above either.</summary>
	static string FindPath(params string[] names) {
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				foreach (string n in names) {
					string p = Path.Combine(dir.FullName, n);
					if (File.Exists(p) || Directory.Exists(p)) return p;
				}
		return null;
	}

	public void Stop() {
		if (listener_.IsListening) listener_.Stop();
		listener_.Close();
	}

	public void Dispose() { Stop(); }

	void Loop() {
		while (true) {
			HttpListenerContext ctx;
			try { ctx = listener_.GetContext(); } catch (Exception) { return; }
			try { Serve(ctx); } catch (Exception e) {
				Console.Error.WriteLine("GameServer: " + e);
				try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
			}
		}
	}

	void Serve(HttpListenerContext ctx) {
		HttpListenerRequest rq = ctx.Request;
		string path = rq.Url.AbsolutePath;
		if (!path.StartsWith("/api/")) {
			string file = FileAnswer(path);
			Write(ctx, file == null ? 404 : 200, file ?? "not found");
			return;
		}
		string body;
		using (StreamReader rd = new StreamReader(rq.InputStream, Encoding.UTF8)) body = rd.ReadToEnd();
		Req req = new Req(path.Substring(path.LastIndexOf('/') + 1), body, rq.Headers);
		string answer;
		lock (lock_) {
			Calls.Add(req.Name);
			string key = req.Name + ":" + rq.Headers["executekey"];
			if (key == lastKey_ && !string.IsNullOrEmpty(rq.Headers["executekey"])) {
				answer = lastAnswer_;    // a retry with the saved key gets the same answer
			} else {
				JsonObject res;
				try {
					res = apis_.TryGetValue(req.Name, out Func<Req, JsonObject> api) ? api(req) : Err(-18);
				} catch (Exception e) {
					Console.Error.WriteLine("GameServer " + req.Name + ": " + e);
					res = Err(-1);
				}
				answer = res.ToJsonString(json_);
				lastKey_ = key;
				lastAnswer_ = answer;
			}
		}
		string time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		string secret = (rq.Headers["appver"] ?? "") + time + (rq.Headers["token"] ?? "");
		byte[] sig = HMACSHA1.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes("res=\"" + answer + "\""));
		ctx.Response.Headers["unixtime"] = time;
		ctx.Response.Headers["signature"] = Convert.ToBase64String(sig);
		Write(ctx, 200, answer);
	}

	static void Write(HttpListenerContext ctx, int status, string text) {
		byte[] b = Encoding.UTF8.GetBytes(text);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = "application/json; charset=utf-8";
		ctx.Response.ContentLength64 = b.Length;
		ctx.Response.OutputStream.Write(b, 0, b.Length);
		ctx.Response.Close();
	}

	/// <summary>The plain GET files: version (maps the app version to ApiAddr), store, site, web pages.</summary>
	string FileAnswer(string path) {
		string name = path.Substring(path.LastIndexOf('/') + 1);
		if (name.StartsWith("version")) {
			JsonArray v = new JsonArray();
			foreach (string ver in AppVersions) v.Add(new JsonObject { ["version"] = ver, ["api"] = ApiAddr });
			return new JsonObject { ["versions"] = v }.ToJsonString(json_);
		}
		string site = "http://127.0.0.1:" + Port + "/web/";
		if (name.StartsWith("store")) return new JsonObject { ["stores"] = new JsonArray(new JsonObject { ["app_url_ios"] = site + "store", ["app_url_android"] = site + "store" }) }.ToJsonString(json_);
		if (name.StartsWith("officialsite")) return new JsonObject { ["sites"] = new JsonArray(new JsonObject { ["site_url"] = site + "official" }) }.ToJsonString(json_);
		if (path.StartsWith("/web/")) return "<html><body>" + name + "</body></html>";
		return null;
	}

	void On(string name, Func<Req, JsonObject> api) { apis_[name] = api; }

	/// <summary>An error answer with one of CommonDefine.Error_Code.</summary>
	public static JsonObject Err(int code) { return new JsonObject { ["error_code"] = code }; }

	/// <summary>A success answer with the given tables (deep copies).</summary>
	public static JsonObject Ok(params (string key, JsonNode value)[] tables) {
		JsonObject o = new JsonObject();
		foreach (var t in tables) o[t.key] = t.value?.DeepClone();
		return o;
	}

	/// <summary>One api request: name, post fields and headers.</summary>
	public sealed class Req {
		public readonly string Name;
		public readonly Dictionary<string, string> F = new Dictionary<string, string>();
		public readonly NameValueCollection H;

		public Req(string name, string body, NameValueCollection headers) {
			Name = name;
			H = headers;
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
				F[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
			}
		}

		public string S(string key, string def = "") { return F.TryGetValue(key, out string v) ? v : def; }
		public int I(string key, int def = 0) { return int.TryParse(S(key), out int v) ? v : def; }

		/// <summary>prefix1.. (or prefix_1..) fields while present.</summary>
		public List<int> Numbered(string prefix) {
			List<int> r = new List<int>();
			for (int i = 1; F.ContainsKey(prefix + i); i++) r.Add(I(prefix + i));
			return r;
		}

		/// <summary>The numbers in a field ("1,2" or "[1,2]").</summary>
		public List<int> IdList(string key) {
			List<int> r = new List<int>();
			foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(S(key), @"-?\d+")) r.Add(int.Parse(m.Value));
			return r;
		}
	}
}
