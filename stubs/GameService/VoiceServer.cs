// Stand-in for the maker's voice chat server (the other end of the game's ctgClientController): a plain TCP server on
// the loopback address. Each connection is a session (an id and the user's name); channels are kept by name with the
// session ids in each (a user is in one channel at a time); name/value pairs are kept (one that is not persisted goes
// with the session that set it); a voice packet goes to the other sessions in the sender's channel.
// One message a line, its fields split by tabs:
//   from a client: login NAME | join CHANNEL | leave CHANNEL | nvp PERSIST NAME VALUE | voice DATA
//   to a client:   session ID | users (ID NAME)... | channels (ID NAME IDS)... | nvp NAME VALUE | voice FROM DATA
// (IDS: session ids split by commas; an empty VALUE: no such pair; DATA: the samples as base64 16-bit PCM)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public static class VoiceServer {

	class Session {
		public int id;
		public string name;
		public StreamWriter writer;
		public string channel;
	}

	class Channel {
		public int id;
		public List<int> sessions = new List<int>();
	}

	static readonly object gate = new object();
	static readonly SortedDictionary<int, Session> sessions = new SortedDictionary<int, Session>();
	static readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>();
	// name -> (value, the session that set it, or 0 when persisted)
	static readonly Dictionary<string, KeyValuePair<string, int>> pairs = new Dictionary<string, KeyValuePair<string, int>>();
	static TcpListener listener;
	static string address;
	static int lastSession, lastChannel;

	// Starts the server once a process, on a free loopback port; gives its address (host:port).
	public static string Start () {
		lock (gate) {
			if (listener == null) {
				listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
				Task.Run(Accept);
			}
			return address;
		}
	}

	static async Task Accept () {
		while (true) {
			TcpClient client = await listener.AcceptTcpClientAsync();
			_ = Task.Run(() => Serve(client));
		}
	}

	static void Serve (TcpClient client) {
		Session session = null;
		using (client) {
			try {
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
				string line;
				while ((line = reader.ReadLine()) != null) {
					string[] f = line.Split('\t');
					lock (gate) {
						if (session == null && f[0] == "login" && f.Length > 1) {
							session = Login(f[1], writer);
						} else if (session != null) {
							Handle(session, f);
						}
					}
				}
			} catch (IOException) {
			}
			lock (gate) {
				if (session != null) {
					Logout(session);
				}
			}
		}
	}

	static Session Login (string name, StreamWriter writer) {
		Session s = new Session { id = ++lastSession, name = name, writer = writer };
		sessions[s.id] = s;
		Send(s, "session\t" + s.id);
		foreach (KeyValuePair<string, KeyValuePair<string, int>> p in pairs) {
			Send(s, "nvp\t" + p.Key + "\t" + p.Value.Key);
		}
		SendLists();
		return s;
	}

	static void Logout (Session s) {
		Leave(s);
		sessions.Remove(s.id);
		foreach (string name in new List<string>(pairs.Keys)) {
			if (pairs[name].Value == s.id) {
				pairs.Remove(name);
				SendAll(null, "nvp\t" + name + "\t");
			}
		}
		SendLists();
	}

	static void Handle (Session s, string[] f) {
		if (f[0] == "join" && f.Length > 1) {
			Leave(s);
			Channel c;
			if (!channels.TryGetValue(f[1], out c)) {
				c = new Channel { id = ++lastChannel };
				channels[f[1]] = c;
			}
			c.sessions.Add(s.id);
			s.channel = f[1];
			SendLists();
		} else if (f[0] == "leave" && f.Length > 1 && s.channel == f[1]) {
			Leave(s);
			SendLists();
		} else if (f[0] == "nvp" && f.Length > 3) {
			if (f[3] == string.Empty) {
				pairs.Remove(f[2]);
			} else {
				pairs[f[2]] = new KeyValuePair<string, int>(f[3], f[1] != "0" ? 0 : s.id);
			}
			SendAll(s, "nvp\t" + f[2] + "\t" + f[3]);
		} else if (f[0] == "voice" && f.Length > 1 && s.channel != null) {
			foreach (int id in channels[s.channel].sessions) {
				if (id != s.id) {
					Send(sessions[id], "voice\t" + s.id + "\t" + f[1]);
				}
			}
		}
	}

	static void Leave (Session s) {
		if (s.channel != null) {
			channels[s.channel].sessions.Remove(s.id);
			s.channel = null;
		}
	}

	// every session hears of the users and the channels as they are now
	static void SendLists () {
		List<string> users = new List<string> { "users" };
		foreach (Session s in sessions.Values) {
			users.Add(s.id + "\t" + s.name);
		}
		List<string> list = new List<string> { "channels" };
		foreach (KeyValuePair<string, Channel> c in channels) {
			list.Add(c.Value.id + "\t" + c.Key + "\t" + string.Join(",", c.Value.sessions));
		}
		SendAll(null, string.Join("\t", users));
		SendAll(null, string.Join("\t", list));
	}

	static void SendAll (Session except, string line) {
		foreach (Session s in sessions.Values) {
			if (s != except) {
				Send(s, line);
			}
		}
	}

	// a session whose connection is gone hears nothing; its own thread logs it out
	static void Send (Session s, string line) {
		try {
			s.writer.WriteLine(line);
		} catch (Exception e) when (e is IOException || e is ObjectDisposedException) {
		}
	}
}
