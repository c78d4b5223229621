// Stand-in for the game's server: a plain HTTP service on 127.0.0.1 that keeps users, their
// values (the battle results among them), park files, pictures, visits, purchase logs and error
// reports in memory and answers Connect's requests.
// A request is a POST of form fields to Url + its name; the answer is JSON, or a park file or a
// picture itself; an unknown user, file or picture answers 404. The seed data (the battle parks
// pj_battle_N.json and the bot players bots.json) is read from data/ beside this assembly.
// Host API: GameServer.Start() on a free port, .Url ("http://127.0.0.1:PORT/"), .Stop(), and the
// setting ClockOffset.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace Server {
	public class GameServer {
		sealed class User {
			public JsonObject values;
			// Visit records to this user's park, oldest first; one per stay (Connect's visit key).
			public List<JsonObject> visits = new List<JsonObject>();
			public Dictionary<string, JsonObject> visitByKey = new Dictionary<string, JsonObject>();
			// Visitors and their EX since the last login.
			public int newVisitors, newEx;
			// Order of the last park release; 0: never released.
			public long released;
			public Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();
			// "num receipt" of each purchase log (no receipt: before buying).
			public List<string> purchases = new List<string>();
		}

		readonly HttpListener listener;
		readonly Dictionary<string, User> users = new Dictionary<string, User>();
		readonly Dictionary<string, string> parks = new Dictionary<string, string>();
		// The error reports received.
		readonly List<string> errors = new List<string>();
		readonly string bots;
		long releases;

		public string Url { get; private set; }
		// Setting: how far the server's clock runs ahead of this machine's UTC clock (its time
		// answers and visit times); zero by default.
		public TimeSpan ClockOffset;

		GameServer(HttpListener listener, string url) {
			this.listener = listener;
			Url = url;
			string data = Path.Combine(AppContext.BaseDirectory, "data");
			foreach (string f in Directory.GetFiles(data, "pj_battle_*.json")) parks[Path.GetFileName(f)] = File.ReadAllText(f);
			bots = File.ReadAllText(Path.Combine(data, "bots.json"));
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public static GameServer Start() {
			for (int tries = 0; ; tries++) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				string url = "http://127.0.0.1:" + port + "/";
				var l = new HttpListener();
				l.Prefixes.Add(url);
				try {
					l.Start();
				} catch (HttpListenerException) {
					if (tries < 10) continue;
					throw;
				}
				return new GameServer(l, url);
			}
		}

		public void Stop() { listener.Close(); }

		void Loop() {
			while (true) {
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				try {
					string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
					byte[] answer = Handle(ctx.Request.Url.AbsolutePath.Trim('/'), HttpUtility.ParseQueryString(body));
					if (answer == null) ctx.Response.StatusCode = 404;
					else ctx.Response.OutputStream.Write(answer, 0, answer.Length);
				} catch (Exception) {
					ctx.Response.StatusCode = 500;
				}
				ctx.Response.Close();
			}
		}

		// The answer to one request, or null: not found.
		byte[] Handle(string request, NameValueCollection f) {
			User u;
			users.TryGetValue(f["id"] ?? "", out u);
			switch (request) {
				case "register": {
					// The client's defaults (wear, tricks, pieces), with the server's ID, name and
					// starting values.
					string id = Guid.NewGuid().ToString("N").Substring(0, 16);
					JsonObject v = JsonNode.Parse(f["user"]).AsObject();
					v["UserID"] = id;
					v["UserDisplayName"] = "skater_" + id.Substring(0, 4);
					v["CurrentCoin"] = 300;
					v["CurrentEx"] = 0;
					v["CurrentChargedX"] = 0;
					v["CurrentFreeX"] = 0;
					v["CurrentSta"] = 100;
					v["RankHistory"] = "";
					u = new User { values = v };
					users[id] = u;
					return Login(u);
				}
				case "login":
					return u == null ? null : Login(u);
				case "save":
					if (u == null) return null;
					foreach (var kv in JsonNode.Parse(f["user"]).AsObject()) {
						if (kv.Key != "UserID") u.values[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
					}
					return Json(new JsonObject());
				case "iap":
					if (u == null) return null;
					u.purchases.Add(f["num"] + " " + f["receipt"]);
					return Json(new JsonObject());
				case "error":
					errors.Add(f["text"]);
					return Json(new JsonObject());
				case "time":
					return Json(new JsonObject { ["time"] = Now() });
				case "bots":
					return Encoding.UTF8.GetBytes(bots);
				case "park": {
					string json;
					return parks.TryGetValue(f["file"] ?? "", out json) ? Encoding.UTF8.GetBytes(json) : null;
				}
				case "release":
					if (u == null) return null;
					parks["pj_" + (string)u.values["UserID"] + ".json"] = f["json"];
					u.released = ++releases;
					return Json(new JsonObject());
				case "parks": {
					// New: the latest releases; Pick: the most visited parks.
					IEnumerable<User> open = users.Values.Where(x => x.released > 0);
					open = f["isNew"] == "1" ? open.OrderByDescending(x => x.released) : open.OrderByDescending(x => x.visits.Count);
					var list = new JsonArray();
					foreach (User x in open.Take(int.Parse(f["num"]))) {
						list.Add(new JsonObject {
							["UserID"] = Str(x, "UserID"), ["UserDisplayName"] = Str(x, "UserDisplayName"),
							["StrWear"] = Str(x, "StrWear"), ["StrTrick"] = Str(x, "StrTrick")
						});
					}
					return Json(new JsonObject { ["parks"] = list });
				}
				case "saveimage":
					if (u == null) return null;
					u.images[f["kind"]] = Convert.FromBase64String(f["png"]);
					return Json(new JsonObject());
				case "image": {
					User owner;
					byte[] png;
					return users.TryGetValue(f["user"] ?? "", out owner) && owner.images.TryGetValue(f["kind"] ?? "", out png) ? png : null;
				}
				case "visit": {
					User owner;
					if (u == null || !users.TryGetValue(f["owner"] ?? "", out owner)) return null;
					JsonObject rec;
					if (!owner.visitByKey.TryGetValue(f["visit"], out rec)) {
						rec = new JsonObject { ["UserID"] = Str(u, "UserID"), ["Ex"] = 0 };
						owner.visitByKey[f["visit"]] = rec;
						owner.visits.Add(rec);
						owner.newVisitors++;
					}
					int ex = int.Parse(f["ex"]);
					rec["Ex"] = (int)rec["Ex"] + ex;
					rec["Time"] = Clock().ToString("o");
					owner.newEx += ex;
					return Json(new JsonObject());
				}
			}
			return null;
		}

		// The user's values, the visits to the user's park (newest first, with each visitor's
		// current name, wear, tricks and release state) and what came since the last login, whose
		// EX joins the user's EX now.
		byte[] Login(User u) {
			u.values["CurrentEx"] = (int)u.values["CurrentEx"] + u.newEx;
			var visits = new JsonArray();
			for (int i = u.visits.Count - 1; i >= 0 && visits.Count < 50; i--) {
				User visitor = users[(string)u.visits[i]["UserID"]];
				visits.Add(new JsonObject {
					["UserID"] = Str(visitor, "UserID"), ["UserDisplayName"] = Str(visitor, "UserDisplayName"),
					["StrWear"] = Str(visitor, "StrWear"), ["StrTrick"] = Str(visitor, "StrTrick"),
					["Ex"] = (int)u.visits[i]["Ex"], ["Time"] = (string)u.visits[i]["Time"], ["IsOpen"] = visitor.released > 0
				});
			}
			var answer = new JsonObject {
				["user"] = u.values.DeepClone(), ["visits"] = visits, ["visitorCount"] = u.visits.Count,
				["newVisitors"] = u.newVisitors, ["newEx"] = u.newEx, ["time"] = Now()
			};
			u.newVisitors = 0;
			u.newEx = 0;
			return Json(answer);
		}

		static string Str(User u, string key) { JsonNode n = u.values[key]; return n == null ? "" : (string)n; }
		DateTime Clock() { return DateTime.UtcNow + ClockOffset; }
		double Now() { return (Clock() - DateTime.UnixEpoch).TotalMilliseconds; }
		static byte[] Json(JsonNode n) { return Encoding.UTF8.GetBytes(n.ToJsonString()); }
	}
}
