// Stand-in for the maker's web services (webservices/version.aspx and webservices/gameservice.aspx): a plain HTTP
// server on the loopback address. It answers each request in the form the game's readers parse (ctgVersion's tags,
// ctgGameService's JSON replies, the chat lines, files as they are), keeps accounts, sessions and chat in memory,
// serves the custom scenarios and files of its folder, and never grants a purchase.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class GameService {

	class Account {
		public string name, email, password, key;
		public List<string> friends = new List<string>();
		public List<string> muted = new List<string>();
	}

	class Session {
		public string userName;
		public Account account;
		public string version = string.Empty;
		public string where = "||";
	}

	const int chatLinesKept = 50;

	static readonly object gate = new object();
	static readonly List<Account> accounts = new List<Account>();
	static readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
	static readonly List<string> chatLines = new List<string>();
	static HttpListener listener;
	static string address;
	static string folder;
	// the voice chat server that the version reply names (host:port), when one runs
	public static string voiceChatServer = string.Empty;

	// what the game sent: feedback messages, and the launch, battle and success reports ("action|user|fields")
	public static readonly List<string> feedback = new List<string>();
	public static readonly List<string> reports = new List<string>();

	// Starts the service once a process, on a free loopback port; gives its address (host:port).
	public static string Start (string filesFolder) {
		lock (gate) {
			if (listener == null) {
				folder = filesFolder;
				listener = Listen(out address);
				Task.Run(Serve);
			}
			return address;
		}
	}

	// An HTTP listener on a free loopback port, and its address (host:port).
	internal static HttpListener Listen (out string address) {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HttpListener http = new HttpListener();
		http.Prefixes.Add("http://" + address + "/");
		http.Start();
		return http;
	}

	static async Task Serve () {
		while (true) {
			HttpListenerContext context = await listener.GetContextAsync();
			int status = 200;
			string reply;
			try {
				lock (gate) {
					reply = Answer(context.Request, ref status);
				}
			} catch (Exception e) {
				status = 500;
				reply = e.Message;
			}
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.StatusCode = status;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	static string Answer (HttpListenerRequest request, ref int status) {
		string path = request.Url.AbsolutePath.ToLower();
		if (path == "/webservices/version.aspx") {
			return VersionReply(request.QueryString["app"] ?? "quintet");
		}
		if (path != "/webservices/gameservice.aspx") {
			status = 404;
			return "Not found";
		}
		NameValueCollection fields = new NameValueCollection(request.QueryString);
		if (request.HasEntityBody) {
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
				fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
			}
		}
		string action = fields["action"] ?? string.Empty;
		Session session;
		sessions.TryGetValue(fields["session"] ?? string.Empty, out session);
		if (session != null && fields["version"] != null) {
			session.version = fields["version"];
		}
		switch (action) {
			case "guestlogin": return Json(new JObject { ["session"] = NewSession(fields["username"], null) });
			case "login": return Login(FindAccount(fields["login"]), fields["password"]);
			case "signup": return Signup(fields["login"], fields["email"], fields["password"]);
			case "autologin": return LoggedIn(accounts.Find(a => a.key == fields["key"]), "Your saved login has expired. Please login again.");
			case "logout":
				sessions.Remove(fields["session"] ?? string.Empty);
				return "{}";
			case "webapilogin": return FindAccount(fields["login"]) is Account a && a.password == fields["password"] ? "{}" : Error("Wrong username or password.");
			case "webapiqlogin": return string.IsNullOrEmpty(fields["ship"]) ? Error("A ship name is needed.") : "{}";
			case "redeem": return Error("That code is not valid.");
			case "updatefriend": return UpdateList(session?.account?.friends, fields);
			case "updatemute": return UpdateList(session?.account?.muted, fields);
			case "chatlist": return session == null ? string.Empty : ChatList(session, fields);
			case "chatadd": return ChatAdd(session, fields);
			case "shadowban": return Error("Only a moderator can do that.");
			case "feedback":
				feedback.Add(fields["username"] + ": " + fields["msg"]);
				return "{}";
			case "launch":
			case "battle":
			case "success":
				reports.Add(action + "|" + (session == null ? string.Empty : session.userName) + "|" + Fields(fields));
				return "{}";
			case "scenariolist": return ScenarioList();
			case "scenario": return Scenario(fields["id"]);
			case "webapi": return WebAPI(fields);
			case "file": return ServeFile(fields["name"], ref status);
		}
		return Error("Unknown action: " + action);
	}

	// the version and the download links are the folder's version.txt, as the maker's server keeps them
	static string VersionReply (string app) {
		StringBuilder s = new StringBuilder();
		s.Append("<" + app + ">\n");
		s.Append(File.ReadAllText(Path.Combine(folder, "version.txt")));
		s.Append("<news>Welcome aboard, Captain. This is the Quintet service on this machine.\\nCustom scenarios and the global chat are open.</news>\n");
		s.Append("<server>Local</server>\n");
		s.Append("<roomprefix>sg_</roomprefix>\n");
		s.Append("<voicechatserver>" + voiceChatServer + "</voicechatserver>\n");
		s.Append("</" + app + ">\n");
		return s.ToString();
	}

	static string Json (JToken token) {
		return token.ToString(Formatting.None);
	}

	static string Error (string message) {
		return Json(new JObject { ["error"] = message });
	}

	static string Fields (NameValueCollection fields) {
		List<string> list = new List<string>();
		foreach (string key in fields.AllKeys) {
			if (key != "action" && key != "session" && key != "version") list.Add(key + "=" + fields[key]);
		}
		return string.Join("&", list);
	}

	#region Accounts and sessions
	static string NewSession (string userName, Account account) {
		string key = Guid.NewGuid().ToString("N");
		sessions[key] = new Session { userName = userName ?? string.Empty, account = account };
		return key;
	}

	// by name or email, in any case
	static Account FindAccount (string login) {
		login = (login ?? string.Empty).Trim().ToLower();
		return accounts.Find(a => a.name.ToLower() == login || (a.email != string.Empty && a.email.ToLower() == login));
	}

	static string Login (Account account, string password) {
		if (account == null || account.password != password) {
			return Error("Wrong username or password.");
		}
		return LoggedIn(account, null);
	}

	static string Signup (string login, string email, string password) {
		login = (login ?? string.Empty).Trim();
		if (login.Length < 3 || string.IsNullOrEmpty(password)) {
			return Error("A username of three letters or more and a password are needed.");
		}
		if (FindAccount(login) != null || FindAccount(email) != null) {
			return Error("That username or email is already taken.");
		}
		Account account = new Account { name = login, email = (email ?? string.Empty).Trim(), password = password, key = Guid.NewGuid().ToString("N") };
		accounts.Add(account);
		return LoggedIn(account, null);
	}

	// a new session, and the account's key for the next automatic login
	static string LoggedIn (Account account, string errorIfNone) {
		if (account == null) {
			return Error(errorIfNone);
		}
		return Json(new JObject {
			["session"] = NewSession(account.name, account),
			["username"] = account.name,
			["key"] = account.key,
			["sysop"] = false,
			["chatmod"] = false,
			["rank"] = string.Empty,
			["faction"] = string.Empty,
			["friends"] = new JArray(account.friends.ToArray()),
			["muted"] = new JArray(account.muted.ToArray())
		});
	}

	static string UpdateList (List<string> list, NameValueCollection fields) {
		if (list == null) {
			return Error("Login first.");
		}
		string name = (fields["name"] ?? string.Empty).ToLower();
		list.Remove(name);
		if (fields["value"] != "0") {
			list.Add(name);
		}
		return "{}";
	}
	#endregion

	#region Chat
	// "userSessionList|name|location|occupation|server|version~~~...", then "chat|id|user|message" lines; the asking
	// session's location (scenario), occupation (station) and server are kept from its request
	static string ChatList (Session session, NameValueCollection fields) {
		session.where = Clean(fields["location"]) + "|" + Clean(fields["occupation"]) + "|" + Clean(fields["server"]);
		List<string> users = new List<string>();
		foreach (Session s in sessions.Values) {
			users.Add(s.userName + "|" + s.where + "|" + s.version);
		}
		return "userSessionList|" + string.Join("~~~", users) + "\n" + string.Join("\n", chatLines);
	}

	static string ChatAdd (Session session, NameValueCollection fields) {
		if (session == null) {
			return Error("Login first.");
		}
		string msg = Clean(fields["msg"]);
		if (msg == string.Empty) {
			return Error("The message is empty.");
		}
		chatLines.Add("chat|" + Clean(fields["id"]) + "|" + Clean(session.userName) + "|" + msg);
		if (chatLines.Count > chatLinesKept) {
			chatLines.RemoveAt(0);
		}
		return "{}";
	}

	// a chat line's fields hold no separator
	static string Clean (string s) {
		return (s ?? string.Empty).Replace('|', '/').Replace('\n', ' ').Replace('\r', ' ').Trim();
	}
	#endregion

	#region Scenarios, the map web API and files
	static IEnumerable<JObject> Scenarios () {
		string dir = Path.Combine(folder, "Scenarios");
		if (!Directory.Exists(dir)) {
			yield break;
		}
		List<string> files = new List<string>(Directory.GetFiles(dir, "*.json"));
		files.Sort(StringComparer.Ordinal);
		foreach (string file in files) {
			yield return JObject.Parse(File.ReadAllText(file));
		}
	}

	static string ScenarioList () {
		JArray list = new JArray();
		foreach (JObject scenario in Scenarios()) {
			JObject item = new JObject();
			foreach (string key in new string[] { "id", "name", "description", "createdby", "teamSetup", "featured" }) {
				if (scenario[key] != null) item[key] = scenario[key];
			}
			list.Add(item);
		}
		return Json(new JObject { ["scenarios"] = list });
	}

	// nothing for an id that is not a custom scenario
	static string Scenario (string id) {
		foreach (JObject scenario in Scenarios()) {
			if ((string)scenario["id"] == id) {
				return Json(scenario);
			}
		}
		return string.Empty;
	}

	// "SectorInformation" gives the sector at x,y as the ship's start; the other calls (launch, timestart, KeepAlive,
	// ShipKill) are reports that are kept
	static string WebAPI (NameValueCollection fields) {
		string what = fields["what"] ?? string.Empty;
		if (what != "SectorInformation") {
			reports.Add("webapi " + what + "|" + fields["name"] + "|" + Fields(fields));
			return "{}";
		}
		string coords = (fields["x"] ?? "0") + "," + (fields["y"] ?? "0");
		return Json(new JObject {
			["locations"] = new JArray(new JObject {
				["coords"] = coords,
				["title"] = "Sector " + coords,
				["locationStatus"] = 1,
				["startForTeam"] = fields["name"] ?? string.Empty
			})
		});
	}

	static string ServeFile (string name, ref int status) {
		string file = Path.Combine(folder, Path.GetFileName(name ?? string.Empty));
		if (name == null || !File.Exists(file)) {
			status = 404;
			return "Not found";
		}
		return File.ReadAllText(file);
	}
	#endregion
}
