// Stand-in for the game's web server: the API of ServerRequest.API_PATHS, the resource files and the route zips,
// served from the data folder on 127.0.0.1 only. Users are kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
	public static class Server
	{
		// test hooks (also set from GAMESERVER_STATUS, GAMESERVER_FAIL500, GAMESERVER_INVITE, GAMESERVER_SHARE on Start)
		public static string ForceStatus;	// status answered by api/startup ("99" maintenance, "4" forced update)
		public static bool Fail500;			// every API answers HTTP 500
		public static int InviteCount;		// invite/show "count", reset by invite/received
		public static int ShareCount;		// share/show "count", reset by share/received

		private class User
		{
			public Dictionary<string, string> Info = new Dictionary<string, string>();
			public SortedDictionary<string, string[]> Routes = new SortedDictionary<string, string[]>(
				Comparer<string>.Create((a, b) => a.Length != b.Length ? a.Length - b.Length : string.CompareOrdinal(a, b)));
			public List<string> Albums = new List<string>();
			public List<string> Paid = new List<string>();
		}

		private static readonly string[] s_pUserKeys = { "last_name", "first_name", "energy", "select_route_id" };
		private static readonly JsonSerializerOptions s_pJsonOpt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static readonly Dictionary<string, User> s_pUsers = new Dictionary<string, User>();
		private static readonly object s_pLock = new object();
		private static HttpListener s_pListener;
		private static string s_pDataDir;

		public static void Start(int port, string dataDir)
		{
			s_pDataDir = Path.GetFullPath(dataDir);
			ForceStatus = Environment.GetEnvironmentVariable("GAMESERVER_STATUS");
			Fail500 = Environment.GetEnvironmentVariable("GAMESERVER_FAIL500") == "1";
			int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_INVITE"), out InviteCount);
			int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_SHARE"), out ShareCount);
			lock (s_pLock) s_pUsers.Clear();

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			s_pListener = listener;
			new Thread(() => loop(listener)) { IsBackground = true }.Start();
		}

		public static void Stop()
		{
			if (s_pListener == null) return;
			s_pListener.Close();
			s_pListener = null;
		}

		private static void loop(HttpListener listener)
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch { return; }
				ThreadPool.QueueUserWorkItem(_ => serve(ctx));
			}
		}

		private static void serve(HttpListenerContext ctx)
		{
			string path = string.Join("/", Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Split('/', StringSplitOptions.RemoveEmptyEntries));
			int code = 200;
			byte[] body;
			try
			{
				if (path.StartsWith("api/"))
				{
					NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
					JsonObject answer = null;
					if (!Fail500)
					{
						lock (s_pLock) answer = api(path, form);
					}
					code = Fail500 ? 500 : answer == null ? 404 : 200;
					body = Encoding.UTF8.GetBytes(answer == null ? "{\"status\":\"error\"}" : answer.ToJsonString(s_pJsonOpt));
					ctx.Response.ContentType = "application/json; charset=utf-8";
				}
				else
				{
					body = readFile(path);
					code = body == null ? 404 : 200;
				}
			}
			catch (Exception e)
			{
				code = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			Console.WriteLine("{0} {1} {2}", ctx.Request.HttpMethod, path, code);
			try
			{
				ctx.Response.StatusCode = code;
				if (body != null) ctx.Response.OutputStream.Write(body);
				ctx.Response.Close();
			}
			catch (Exception)
			{
				// the client went away, or the listener answered by itself (e.g. 411)
			}
		}

		private static byte[] readFile(string path)
		{
			string full = Path.Combine(s_pDataDir, path);
			if (File.Exists(full)) return File.ReadAllBytes(full);
			// route/N.zip: made from the folder route/N/ (entries like scenario/ja/1)
			if (path.EndsWith(".zip") && Directory.Exists(full.Substring(0, full.Length - 4)))
			{
				MemoryStream ms = new MemoryStream();
				ZipFile.CreateFromDirectory(full.Substring(0, full.Length - 4), ms);
				return ms.ToArray();
			}
			return null;
		}

		private static JsonObject startup()
		{
			return (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(s_pDataDir, "startup.json")));
		}

		private static User user(string uid, JsonObject doc)
		{
			User u;
			if (!s_pUsers.TryGetValue(uid, out u))
			{
				u = new User();
				foreach (string key in s_pUserKeys) u.Info[key] = string.Empty;
				u.Info["energy"] = (string)doc["app"]["int_default_energy"];
				u.Info["select_route_id"] = "1";
				s_pUsers[uid] = u;
			}
			foreach (JsonNode route in doc["route"]["routes"].AsArray()) progress(u, (string)route["id"]);
			return u;
		}

		// [scenario_id, line, good_feeling]
		private static string[] progress(User u, string routeId)
		{
			string[] p;
			if (!u.Routes.TryGetValue(routeId, out p)) u.Routes[routeId] = p = new[] { "1", "0", "0" };
			return p;
		}

		private static JsonArray routeJson(User u)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<string, string[]> r in u.Routes)
			{
				list.Add(new JsonObject { ["route_id"] = r.Key, ["scenaio_id"] = r.Value[0], ["line"] = r.Value[1], ["good_feeling"] = r.Value[2] });
			}
			return list;
		}

		private static JsonArray strings(List<string> list)
		{
			JsonArray arr = new JsonArray();
			foreach (string s in list) arr.Add(s);
			return arr;
		}

		private static JsonObject userJson(User u)
		{
			JsonObject json = new JsonObject();
			foreach (KeyValuePair<string, string> kv in u.Info) json[kv.Key] = kv.Value;
			json["route"] = routeJson(u);
			json["album"] = strings(u.Albums);
			json["item"] = strings(u.Paid);
			return json;
		}

		private static JsonObject api(string path, NameValueCollection form)
		{
			JsonObject doc = startup();
			User u = user(form["uid"] ?? string.Empty, doc);
			JsonObject answer = new JsonObject { ["status"] = "0" };
			switch (path)
			{
			case "api/startup":
				answer = doc;
				answer["status"] = ForceStatus ?? "0";
				if (ForceStatus == "99") answer["maintenance"] = new JsonObject { ["message"] = "The server is under maintenance." };
				answer["user"] = userJson(u);
				break;
			case "api/user/show":
				answer["user"] = userJson(u);
				break;
			case "api/user/update":
				foreach (string key in s_pUserKeys)
				{
					if (form[key] != null) u.Info[key] = form[key];
				}
				answer["user"] = userJson(u);
				break;
			case "api/route/show":
				answer["route"] = routeJson(u);
				break;
			case "api/route/open":
			case "api/route/update":
				if (form["route_id"] != null)
				{
					string[] p = progress(u, form["route_id"]);
					p[0] = form["scenario_id"] ?? p[0];
					p[1] = form["line"] ?? p[1];
					p[2] = form["good_feeling"] ?? p[2];
				}
				if (form["energy"] != null) u.Info["energy"] = form["energy"];
				answer["route"] = routeJson(u);
				break;
			case "api/album/open":
				if (form["album_id"] != null && !u.Albums.Contains(form["album_id"])) u.Albums.Add(form["album_id"]);
				answer["album"] = strings(u.Albums);
				break;
			case "api/album/show":
				answer["album"] = strings(u.Albums);
				break;
			case "api/invite/received":
				InviteCount = 0;
				answer["count"] = 0;
				break;
			case "api/invite/show":
				answer["count"] = InviteCount;
				break;
			case "api/share/received":
				ShareCount = 0;
				answer["count"] = 0;
				break;
			case "api/share/show":
				answer["count"] = ShareCount;
				break;
			case "api/item/list":
				answer["list"] = doc["app"]["item"].DeepClone();
				break;
			case "api/pay/android":
			case "api/pay/ios":
				// a known item is recorded (the billing itself is never confirmed here)
				answer["status"] = "1";
				foreach (JsonNode item in doc["app"]["item"].AsArray())
				{
					if ((string)item["id"] == form["item_id"])
					{
						u.Paid.Add(form["item_id"]);
						answer["status"] = "0";
					}
				}
				answer["item_id"] = form["item_id"];
				break;
			default:
				return null;
			}
			answer["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			return answer;
		}
	}

	public static class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: GameServer PORT [DATA_DIR]");
				return;
			}
			string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
			Server.Start(int.Parse(args[0]), dataDir);
			Console.WriteLine("game server stand-in on http://127.0.0.1:{0}/ data {1}", args[0], Path.GetFullPath(dataDir));
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
