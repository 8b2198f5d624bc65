// Stand-in for the cluster/accelerator admin REST server that the clients in
// Neurotec.Accelerator.Admin.Rest (Neurotec.Accelerator.Admin.Rest) and
// Neurotec.Cluster.Admin.Rest (Neurotec.Cluster.Admin.Rest) call; the real server cannot be had.
// An HttpListener on 127.0.0.1 that keeps everything in memory. Start it alone with
// "AdminServer.exe <port>", or in-process with new AdminServer(port).Start() (port 0: a free one).
// - settings set by POST are returned by GET (biographic attributes, server, node, network,
//   licensing, accelerator, SNMP, VPN...);
// - every change or action records a Task (JSON) that /admin/tasks lists and returns by id;
// - server, node, database and VPN state follow the actions (start/stop/kill, clear, resplit,
//   backup/restore, certificates and bundles);
// - a database backup is text, one "dbid,base64 template" line each; restore reads the same;
// - the licensing status is never activated: the stand-in obtains no licence.
// - credentials are optional; when sent (Basic) they must be admin and the current password,
//   which /admin/password changes (it starts as "admin").
// Unknown ids and paths answer 404, bad input 400, wrong credentials 401, with {"message": ...}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
	public sealed class AdminServer
	{
		// Settings read by GET and replaced by POST, with the description of the task a POST records.
		static readonly Dictionary<string, string> SettingPaths = new Dictionary<string, string>
		{
			{ "/admin/biographic-attributes", "Set biographic attributes" },
			{ "/admin/accelerator/type", "Set accelerator type" },
			{ "/admin/accelerator/autostart", "Set accelerator autostart" },
			{ "/admin/snmp/configuration", "Set SNMP configuration" },
			{ "/admin/server/configuration", "Set server configuration" },
			{ "/admin/server/secondary-configuration", "Set secondary server configuration" },
			{ "/admin/node/configuration", "Set node configuration" },
			{ "/admin/licensing/configuration", "Set licensing configuration" },
			{ "/admin/network/configuration", "Set network configuration" },
			{ "/admin/replication/configuration", "Set replication configuration" },
			{ "/admin/replication/source-configuration", "Set replication source configuration" },
			{ "/admin/vpn/configuration", "Set VPN configuration" },
			{ "/admin/vpn/mode", "Set VPN mode" },
			{ "/admin/vpn/autostart", "Set VPN autostart" },
		};

		sealed class HttpError : Exception
		{
			public readonly int Status;
			public HttpError(int status, string message) : base(message) { Status = status; }
		}

		sealed class Reply
		{
			public int Status = 200;
			public string ContentType = "application/json";
			public byte[] Body;
			public string FileName;
		}

		readonly HttpListener listener = new HttpListener();
		readonly object sync = new object();
		readonly Dictionary<string, JToken> settings = new Dictionary<string, JToken>();
		readonly List<JObject> tasks = new List<JObject>();
		readonly List<JObject> journal = new List<JObject>();
		readonly SortedDictionary<int, string> nodes = new SortedDictionary<int, string> { { 1, "READY" }, { 2, "READY" } };
		readonly SortedDictionary<int, byte[]> templates = new SortedDictionary<int, byte[]>();
		readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		string serverStatus = "READY";
		int partitions = 2;
		string password = "admin";
		string preparedFile;
		DateTime? caCreated;
		bool serverCertificate, vpnRunning;
		string installedBundle;

		/// <summary>
		/// Port 0 takes a free loopback port.
		/// </summary>
		public AdminServer(int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public int Port { get; }

		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		public static void Main(string[] args)
		{
			var server = new AdminServer(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8080);
			server.Start();
			Console.WriteLine("Admin stand-in server listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; } // closed by Stop
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				var body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				lock (sync)
				{
					// Credentials are optional; when sent they must be Basic admin:<current password>.
					string authorization = context.Request.Headers["Authorization"];
					if (authorization != null && authorization != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:" + password)))
						throw new HttpError(401, "Bad credentials.");
					reply = Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath.TrimEnd('/'), context.Request.QueryString, body.ToArray());
				}
			}
			catch (HttpError e) { reply = Json(new JObject { ["message"] = e.Message }, e.Status); }
			catch (JsonException e) { reply = Json(new JObject { ["message"] = "Bad JSON: " + e.Message }, 400); }
			catch (FormatException e) { reply = Json(new JObject { ["message"] = e.Message }, 400); }
			var response = context.Response;
			try
			{
				response.StatusCode = reply.Status;
				response.ContentType = reply.ContentType;
				if (reply.FileName != null)
					response.AddHeader("Content-Disposition", "attachment; filename=\"" + reply.FileName + "\"");
				response.ContentLength64 = reply.Body.Length;
				response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				response.Close();
			}
			catch (ObjectDisposedException) { } // already answered by the listener (a POST without Content-Length gets 411)
			catch (HttpListenerException) { } // the client went away
		}

		static Reply Json(JToken value, int status = 200)
		{
			return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(value.ToString(Formatting.None)) };
		}

		static Reply Text(string text, string contentType)
		{
			return new Reply { ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
		}

		static JObject File(string name, byte[] content, string contentType)
		{
			return new JObject { ["name"] = name, ["content"] = Convert.ToBase64String(content), ["contentType"] = contentType };
		}

		static JObject Object(byte[] body)
		{
			var value = body.Length == 0 ? null : JToken.Parse(Encoding.UTF8.GetString(body)) as JObject;
			if (value == null)
				throw new HttpError(400, "A JSON object is expected.");
			return value;
		}

		static byte[] FileContent(JObject body)
		{
			var content = (string)(body["file"] as JObject)?["content"];
			if (string.IsNullOrEmpty(content))
				throw new HttpError(400, "A file with content is expected.");
			return Convert.FromBase64String(content);
		}

		static int Id(string text)
		{
			int id;
			if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
				throw new HttpError(400, "Not an id: " + text);
			return id;
		}

		JToken Setting(string path)
		{
			JToken value;
			return settings.TryGetValue(path, out value) ? value : null;
		}

		// Records a finished task and a journal line from source, and returns the task.
		Reply Done(string description, string source = "server")
		{
			var now = DateTime.UtcNow;
			var task = new JObject { ["id"] = tasks.Count + 1, ["userId"] = 1, ["username"] = "admin", ["description"] = description, ["createdAt"] = now, ["endedAt"] = now, ["status"] = "FINISHED" };
			tasks.Add(task);
			journal.Add(new JObject { ["source"] = source, ["timestamp"] = now, ["message"] = description });
			return Json(task);
		}

		IEnumerable<JObject> Journal(string source)
		{
			return journal.Where(e => source == null || (string)e["source"] == source);
		}

		Reply Log(string source, NameValueCollection query)
		{
			var entries = Journal(source).Select(e => new JObject { ["timestamp"] = e["timestamp"], ["message"] = e["message"] }).ToList();
			if (query["lines"] != null)
				entries = entries.Skip(Math.Max(0, entries.Count - Id(query["lines"]))).ToList();
			return Json(new JArray(entries));
		}

		string LogText(string source)
		{
			return string.Concat(Journal(source).Select(e => ((DateTime)e["timestamp"]).ToString("o") + " " + e["message"] + "\n"));
		}

		Reply Node(int id, string state, string description)
		{
			if (!nodes.ContainsKey(id))
				throw new HttpError(404, "No node " + id);
			if (state == null)
				return Json(new JObject { ["id"] = id, ["state"] = nodes[id] });
			nodes[id] = state;
			return Done(description + " node " + id, "node");
		}

		Reply Tasks(NameValueCollection query)
		{
			IEnumerable<JObject> list = tasks;
			if (query["status"] != null)
				list = list.Where(t => (string)t["status"] == query["status"]);
			if (query["phrase"] != null)
			{
				Regex phrase;
				try { phrase = new Regex(query["phrase"]); }
				catch (ArgumentException) { throw new HttpError(400, "Bad phrase: " + query["phrase"]); }
				list = list.Where(t => phrase.IsMatch((string)t["description"]));
			}
			foreach (var bound in new[] { "createdAt", "endedAt" })
			{
				if (query[bound + "Upper"] != null)
				{
					var upper = DateTime.Parse(query[bound + "Upper"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
					list = list.Where(t => (DateTime)t[bound] < upper);
				}
				if (query[bound + "Lower"] != null)
				{
					var lower = DateTime.Parse(query[bound + "Lower"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
					list = list.Where(t => (DateTime)t[bound] > lower);
				}
			}
			string sort = query["sort"] ?? "id";
			if (!new[] { "id", "userId", "username", "description", "createdAt", "endedAt", "status" }.Contains(sort))
				throw new HttpError(400, "Cannot sort by " + sort);
			list = query["reverse"] == "true" ? list.OrderByDescending(t => (JValue)t[sort]) : list.OrderBy(t => (JValue)t[sort]);
			int size = query["size"] != null ? Id(query["size"]) : int.MaxValue, page = query["page"] != null ? Id(query["page"]) : 1;
			if (size < 1 || page < 1)
				throw new HttpError(400, "Page and size start at 1.");
			return Json(new JArray(list.Skip((int)Math.Min(int.MaxValue, (long)(page - 1) * size)).Take(size)));
		}

		Reply RestoreDatabase(byte[] body)
		{
			var lines = Encoding.UTF8.GetString(body).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length == 0)
				throw new HttpError(400, "Empty backup.");
			var restored = new List<KeyValuePair<int, byte[]>>();
			foreach (var line in lines)
			{
				var parts = line.Trim().Split(',');
				if (parts.Length != 2)
					throw new HttpError(400, "Bad backup line: " + line);
				restored.Add(new KeyValuePair<int, byte[]>(Id(parts[0]), Convert.FromBase64String(parts[1])));
			}
			// A dbid already taken goes to the next free one.
			foreach (var record in restored)
				templates[templates.ContainsKey(record.Key) ? templates.Keys.Max() + 1 : record.Key] = record.Value;
			return Done("Restore database (" + restored.Count + " templates)");
		}

		Reply Vpn(string path, byte[] body)
		{
			switch (path)
			{
				case "/admin/vpn/ca":
					caCreated = DateTime.UtcNow;
					return Done("Generate VPN certificate authority", "vpn");
				case "/admin/vpn/server-certificate":
					if (caCreated == null)
						throw new HttpError(400, "No certificate authority.");
					serverCertificate = true;
					return Done("Generate VPN server certificate", "vpn");
				case "/admin/vpn/bundles":
					string name = (string)Object(body)["name"];
					if (string.IsNullOrEmpty(name) || caCreated == null)
						throw new HttpError(400, "A bundle needs a name and a certificate authority.");
					var configuration = Setting("/admin/vpn/configuration");
					bundles[name] = Encoding.UTF8.GetBytes("client " + name + "\nremote " + configuration?["networkAddress"] + " " + configuration?["udpPort"] + "\n");
					return Done("Generate VPN client bundle " + name, "vpn");
				case "/admin/vpn/bundle/install":
					var file = Object(body);
					FileContent(file);
					installedBundle = (string)file["file"]["name"] ?? "bundle";
					return Done("Install VPN bundle " + installedBundle, "vpn");
				case "/admin/vpn/start":
					if (!serverCertificate && installedBundle == null)
						throw new HttpError(400, "Neither a server certificate nor an installed bundle.");
					vpnRunning = true;
					return Done("Start VPN service", "vpn");
				case "/admin/vpn/stop":
					vpnRunning = false;
					return Done("Stop VPN service", "vpn");
			}
			throw new HttpError(404, "No such path: " + path);
		}

		Reply Handle(string method, string path, NameValueCollection query, byte[] body)
		{
			string description;
			if (SettingPaths.TryGetValue(path, out description))
			{
				if (method == "GET")
					return Json(Setting(path) ?? (path == "/admin/biographic-attributes" ? (JToken)new JArray() : new JObject()));
				if (path != "/admin/biographic-attributes")
				{
					settings[path] = Object(body);
					return Done(description);
				}
				var attributes = body.Length == 0 ? null : JToken.Parse(Encoding.UTF8.GetString(body)) as JArray;
				if (attributes == null || attributes.Any(a => !(a is JObject) || string.IsNullOrEmpty((string)a["name"]) || !new[] { "INT", "STRING" }.Contains((string)a["type"])))
					throw new HttpError(400, "A list of attributes with a name and a type INT or STRING is expected.");
				settings[path] = attributes;
				return Done(description);
			}
			if (method == "POST" && path.StartsWith("/admin/vpn/", StringComparison.Ordinal))
				return Vpn(path, body);
			switch (method + " " + path)
			{
				case "GET /admin/tasks": return Tasks(query);
				case "GET /admin/server/info": return Json(new JObject { ["status"] = serverStatus, ["nodeCount"] = nodes.Count });
				case "POST /admin/server/start": serverStatus = "READY"; return Done("Start server");
				case "POST /admin/server/stop": serverStatus = "STOPPED"; return Done("Stop server");
				case "POST /admin/server/kill": serverStatus = "STOPPED"; return Done("Kill server");
				case "GET /admin/server/log": return Log("server", query);
				case "GET /admin/server/log/short": return Json(File("server.log", Encoding.UTF8.GetBytes(LogText("server")), "text/plain"));
				case "GET /admin/server/log/full": return Text(LogText("server"), "text/plain");
				case "GET /admin/node/info": return Node(1, null, null);
				case "POST /admin/node/start": return Node(1, "READY", "Start");
				case "POST /admin/node/stop": return Node(1, "STOPPED", "Stop");
				case "POST /admin/node/kill": return Node(1, "STOPPED", "Kill");
				case "GET /admin/node/log": return Log("node", query);
				case "GET /admin/node/log/short": return Json(File("node.log", Encoding.UTF8.GetBytes(LogText("node")), "text/plain"));
				case "GET /admin/node/log/full": return Text(LogText("node"), "text/plain");
				case "GET /admin/nodes": return Json(new JArray(nodes.Select(n => new JObject { ["id"] = n.Key, ["state"] = n.Value })));
				case "GET /admin/cluster/template-counts": return Json(new JObject { ["acceleratedRecords"] = templates.Count, ["subjectCount"] = templates.Count });
				case "POST /admin/cluster/start":
					serverStatus = "READY";
					foreach (var id in nodes.Keys.ToList())
						nodes[id] = "READY";
					return Done("Start cluster");
				case "POST /admin/cluster/resplit":
					int ready = nodes.Values.Count(s => s == "READY");
					if (serverStatus != "READY" || ready == 0)
						throw new HttpError(400, "The server and at least one node must be ready.");
					partitions = ready;
					return Done("Resplit database between " + ready + " nodes");
				case "POST /admin/database/clear": templates.Clear(); return Done("Clear database");
				case "GET /admin/database/status": return Json(new JObject { ["status"] = templates.Count == 0 ? "EMPTY" : "READY", ["partitionCount"] = partitions });
				case "GET /admin/database/template-count": return Json(new JObject { ["count"] = templates.Count });
				case "GET /admin/database/dbids.csv": return Text(string.Concat(templates.Keys.Select(k => k + "\n")), "text/csv");
				case "GET /admin/database/backup":
					var backup = Text(string.Concat(templates.Select(t => t.Key + "," + Convert.ToBase64String(t.Value) + "\n")), "application/octet-stream");
					backup.FileName = "database.backup";
					return backup;
				case "POST /admin/database/restore": return RestoreDatabase(body);
				case "GET /admin/configuration/backup":
					var all = new JObject();
					foreach (var setting in settings)
						all[setting.Key] = setting.Value;
					return Json(File("configuration.json", Encoding.UTF8.GetBytes(all.ToString()), "application/json"));
				case "POST /admin/configuration/restore":
					var restored = JObject.Parse(Encoding.UTF8.GetString(FileContent(Object(body))));
					if (restored.Properties().Any(p => !SettingPaths.ContainsKey(p.Name)))
						throw new HttpError(400, "Not a configuration backup.");
					settings.Clear();
					foreach (var setting in restored.Properties())
						settings[setting.Name] = setting.Value;
					return Done("Restore configuration");
				case "POST /admin/configuration/reset": settings.Clear(); preparedFile = null; return Done("Reset configuration");
				case "POST /admin/configuration/prepared":
					var prepared = Object(body);
					FileContent(prepared);
					preparedFile = (string)prepared["file"]["name"] ?? "prepared";
					return Done("Prepare configuration " + preparedFile);
				case "GET /admin/configuration/prepared/status": return Json(new JObject { ["status"] = preparedFile == null ? "NONE" : "PREPARED", ["fileName"] = preparedFile });
				case "GET /admin/licensing/status": return Json(new JObject { ["activated"] = false, ["message"] = "Not activated: the stand-in obtains no licence." });
				case "POST /admin/password":
					var change = Object(body);
					if ((string)change["currentPassword"] != password || string.IsNullOrEmpty((string)change["newPassword"]))
						throw new HttpError(400, "The current password is wrong or the new one is empty.");
					password = (string)change["newPassword"];
					return Done("Change admin password");
				case "GET /admin/os/log": return Text(LogText(null), "text/plain");
				case "POST /admin/os/reboot":
					serverStatus = "READY";
					foreach (var id in nodes.Keys.ToList())
						nodes[id] = "READY";
					vpnRunning = false;
					return Done("Reboot", "os");
				case "POST /admin/os/shutdown":
					serverStatus = "STOPPED";
					foreach (var id in nodes.Keys.ToList())
						nodes[id] = "STOPPED";
					vpnRunning = false;
					return Done("Shut down", "os");
				case "GET /admin/replication/status":
					var replication = Setting("/admin/replication/configuration");
					var source = Setting("/admin/replication/source-configuration");
					return Json(new JObject
					{
						["running"] = (bool?)replication?["enabled"] ?? false,
						["sourceAddress"] = source == null ? null : source["address"] + ":" + source["port"],
						["addresses"] = replication?["addresses"]
					});
				case "GET /admin/vpn/ca/status":
					var days = (int?)Setting("/admin/vpn/configuration")?["caExpireDays"] ?? 3650;
					return Json(new JObject { ["generated"] = caCreated != null, ["expiresAt"] = caCreated?.AddDays(days) });
				case "GET /admin/vpn/info":
					return Json(new JObject { ["running"] = vpnRunning, ["ipAddress"] = vpnRunning ? Setting("/admin/vpn/configuration")?["networkAddress"] : null });
			}
			var match = Regex.Match(path, "^/admin/(tasks|nodes|database/templates|vpn/bundles)/([^/]+)(/stop|/kill)?$");
			if (method == "GET" && match.Success && !match.Groups[3].Success)
			{
				string key = match.Groups[2].Value;
				switch (match.Groups[1].Value)
				{
					case "tasks":
						var task = tasks.FirstOrDefault(t => (int)t["id"] == Id(key));
						if (task == null)
							throw new HttpError(404, "No task " + key);
						return Json(task);
					case "nodes": return Node(Id(key), null, null);
					case "database/templates":
						byte[] template;
						if (!templates.TryGetValue(Id(key), out template))
							throw new HttpError(404, "No template " + key);
						return Json(File(key + ".template", template, "application/octet-stream"));
					case "vpn/bundles":
						byte[] bundle;
						if (!bundles.TryGetValue(Uri.UnescapeDataString(key), out bundle))
							throw new HttpError(404, "No bundle " + key);
						return Json(File(key + ".conf", bundle, "application/octet-stream"));
				}
			}
			if (method == "POST" && match.Success && match.Groups[1].Value == "nodes" && match.Groups[3].Success)
				return Node(Id(match.Groups[2].Value), "STOPPED", match.Groups[3].Value == "/stop" ? "Stop" : "Kill");
			throw new HttpError(404, "No such path: " + method + " " + path);
		}
	}
}
