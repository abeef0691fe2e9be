using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ctgServer {

	// The game's log: every line goes to the console and the last ones are kept for feedback reports.
	public static class Logger {
		private static int keepLines = 200;
		private static List<string> recentLines = new List<string>();

		public static void Log (string source, object message) {
			string line = "[" + source + "] " + message;
			Keep(line);
			Debug.Log(line);
		}

		public static void LogError (string source, object message) {
			string line = "[" + source + "] " + message;
			Keep(line);
			Debug.LogError(line);
		}

		public static string LogToString () {
			return string.Join("\n", recentLines.ToArray());
		}

		private static void Keep (string line) {
			recentLines.Add(line);
			if (recentLines.Count > keepLines) {
				recentLines.RemoveAt(0);
			}
		}
	}

	public static class Json {
		public static string ToJson (object o) {
			return JsonConvert.SerializeObject(o);
		}
	}

	// The voice server's data: channels and users as the server sent them.
	public class PacketChannel {
		public int id = -1;
		public string name = string.Empty;
		public List<int> userList = new List<int>();
	}

	public class ChannelItem {
		public PacketChannel packetChannel;
	}

	public class PacketUser {
		public int id = -1;
		public string name = string.Empty;
	}

	public class UserItem {
		public PacketUser packetUser;
		public System.DateTime lastIncomingVoicePacket = System.DateTime.MinValue;
	}
}
