// Stand-in for the game's API server: an HttpListener on 127.0.0.1 that answers every URI the game's Api_ classes post to
// with HTTP 200 and {"data_list":{"error_code":"0", ...}} (every scalar a JSON string), from the seed file and the request.
// The request body is form-urlencoded ("ZENNEMEX" = empty); the header tid names the player (sid is handed out, not checked).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
	/// <summary>An answer with an error code that the client handles (the caller's HandlingCode).</summary>
	public class ApiError : Exception
	{
		public readonly int Code;
		public ApiError(int code) : base("error_code " + code) { Code = code; }
	}

	/// <summary>One request: its URI, form fields, headers and the player the tid header names.</summary>
	public class Req
	{
		public string Uri;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public string Tid, Sid;
		public UserData User;

		public bool Has(string key) => Form.ContainsKey(key);
		public string Str(string key, string def = null) => Form.TryGetValue(key, out var v) ? v : def;
		public int Int(string key, int def = 0) => Form.TryGetValue(key, out var v) && int.TryParse(v, out int n) ? n : def;
		/// <summary>The values of keys like name[0][field] (or name[0] when field is null), in index order.</summary>
		public List<string> Indexed(string name, string field)
		{
			var list = new List<string>();
			for (int i = 0; ; i++)
			{
				string key = field == null ? name + "[" + i + "]" : name + "[" + i + "][" + field + "]";
				if (!Form.TryGetValue(key, out var v)) return list;
				list.Add(v);
			}
		}
	}

	public partial class GameServer
	{
		public static string DefaultSeedPath => Path.Combine(AppContext.BaseDirectory, "data", "seed.json");

		HttpListener _listener;
		Thread _thread;
		readonly Dictionary<string, Action<Req, JsonObject>> _handlers = new Dictionary<string, Action<Req, JsonObject>>();
		readonly HashSet<string> _noUser = new HashSet<string>();

		/// <summary>Everything the server holds: the seed and what requests changed since.</summary>
		public GameState State { get; private set; }
		public string BaseUrl { get; private set; }
		/// <summary>Every URI answered.</summary>
		public IEnumerable<string> Uris => _handlers.Keys;

		public GameServer() : this(null) { }

		public GameServer(string seedPath)
		{
			State = GameState.Load(seedPath ?? DefaultSeedPath);
			RegisterAccount();
			RegisterChara();
			RegisterQuest();
			RegisterSocial();
			RegisterShop();
		}

		void On(string uri, Action<Req, JsonObject> handler, bool needsUser = true)
		{
			_handlers[uri] = handler;
			if (!needsUser) _noUser.Add(uri);
		}

		/// <summary>Listens on 127.0.0.1:port (0 = a free port) and returns the base URL, e.g. http://127.0.0.1:5000/.</summary>
		public string Start(int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { listener.Start(); }
				catch (HttpListenerException) when (port == 0 && attempt < 10) { continue; }
				_listener = listener;
				BaseUrl = "http://127.0.0.1:" + p + "/";
				break;
			}
			_thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			_thread.Start();
			return BaseUrl;
		}

		public void Stop()
		{
			var listener = _listener;
			_listener = null;
			if (listener == null) return;
			try { listener.Stop(); listener.Close(); } catch (Exception) { }
			_thread?.Join(2000);
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		void Loop()
		{
			while (_listener != null)
			{
				HttpListenerContext ctx;
				try { ctx = _listener.GetContext(); }
				catch (Exception) { return; }
				try { Serve(ctx); }
				catch (Exception e) { Console.Error.WriteLine("GameServer: " + e); try { ctx.Response.Abort(); } catch (Exception) { } }
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string body;
			using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			var req = new Req { Uri = ctx.Request.Url.AbsolutePath.Trim('/'), Tid = ctx.Request.Headers["tid"], Sid = ctx.Request.Headers["sid"] };
			if (body != "ZENNEMEX")
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					req.Form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			int status = 200;
			string text;
			if (!_handlers.TryGetValue(req.Uri, out var handler)) { status = 404; text = "{}"; }
			else text = Answer(req, handler).ToJsonString();
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			var res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = "application/json; charset=utf-8";
			res.Headers["Content-Response-Time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			res.ContentLength64 = bytes.Length;
			res.OutputStream.Write(bytes, 0, bytes.Length);
			res.Close();
		}

		/// <summary>Runs one API in process (no HTTP): the JSON the server would answer to uri with these form fields.</summary>
		public JsonObject Call(string uri, string tid, Dictionary<string, string> form = null)
		{
			var req = new Req { Uri = uri, Tid = tid, Form = form ?? new Dictionary<string, string>() };
			if (!_handlers.TryGetValue(uri, out var handler)) throw new ArgumentException("no such URI: " + uri);
			return Answer(req, handler);
		}

		JsonObject Answer(Req req, Action<Req, JsonObject> handler)
		{
			var data = new JsonObject { ["error_code"] = "0" };
			lock (State)
			{
				try
				{
					if (State.Maintenance && req.Uri != "maintenance/message" && req.Uri != "telemetry/diag") throw new ApiError(State.MaintenanceCode);
					if (!_noUser.Contains(req.Uri))
					{
						req.User = State.FindByTid(req.Tid);
						if (req.User == null) throw new ApiError(90000003);
						req.User.RecoverStamina();	// every answer from the stamina that came back with time
					}
					handler(req, data);
				}
				catch (ApiError e) { data = new JsonObject { ["error_code"] = e.Code.ToString() }; }
			}
			return new JsonObject { ["data_list"] = data };
		}
	}
}
