using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

// The voice chat client. Once the player is signed in (an account, or a guest with the guest's session) it connects to
// the voice chat server that the version reply names (ctgVersion.voicechatserver) and keeps its session, the server's
// channels and users and the name/value pairs that scenarios share; it joins and leaves channels, sends the microphone
// while push-to-talk is held and plays the voice that comes in. One message a line, its fields split by tabs: the
// connection's own thread queues the lines that come in, and Update reads them.
public class ctgClientController : MonoBehaviour {
	/// <summary>
	/// Seconds left of the current connect attempt, rounded up (9.2 becomes 10); 0 when no attempt
	/// is running.
	/// </summary>
	public int timeLeftForConnectAttempt = 0;

	private const float connectAttemptTime = 10f;
	private const float retryTime = 1f;
	private const float pushToTalkTime = 0.5f;
	private const int voiceFrequency = 8000;

	private TcpClient client = null;
	private StreamWriter writer = null;
	private Queue<string> incoming = new Queue<string>();
	private string signedInAs = string.Empty;
	private float attemptTimeLeft = 0f;
	private float nextTry = 0f;
	private int sessionID = 0;
	private Dictionary<int, ctgServer.ChannelItem> channelList = new Dictionary<int, ctgServer.ChannelItem>();
	private Dictionary<int, ctgServer.UserItem> userList = new Dictionary<int, ctgServer.UserItem>();
	private Dictionary<string, string> nvpList = new Dictionary<string, string>();
	private string wantedChannel = string.Empty;
	private string currentChannel = string.Empty;
	private float talkTimeLeft = 0f;
	private AudioClip microphone = null;
	private int microphonePosition = 0;
	private int samplesSent = 0;
	private AudioSource voiceSource = null;

	public static ctgClientController GetSceneClientController () {
		GameObject go = ctgSceneController.GetSceneControllerGameObject();
		if (go == null) {
			return null;
		}
		return go.GetComponent<ctgClientController>();
	}

	void Update () {
		// Receive(null) and Connect both swap in a new queue, so the loop stops at that point and
		// never reads what is left in the old one.
		Queue<string> queue = incoming;
		while (queue == incoming) {
			string line;
			// The connection's thread enqueues under the same lock.
			lock (queue) {
				if (queue.Count == 0) {
					break;
				}
				line = queue.Dequeue();
			}
			Receive(line);
		}

		// a new sign-in (or a sign-out) ends the connection; a signed-in player gets an attempt at a new one
		ctgGameService gs = ctgGameService.GetSceneGameService();
		string user = string.Empty;
		if (gs != null && gs.HasSession()) {
			user = gs.userName;
		}
		// Any change of user, signing out included, drops the connection and its lists before a
		// new attempt can start.
		if (user != signedInAs) {
			Disconnect();
			signedInAs = user;
			attemptTimeLeft = 0f;
			if (user != string.Empty && VoiceChatServer() != string.Empty) {
				attemptTimeLeft = connectAttemptTime;
				nextTry = 0f;
			}
		}
		if (!IsConnected() && attemptTimeLeft > 0f) {
			attemptTimeLeft -= Time.deltaTime;
			if (attemptTimeLeft <= 0f) {
				attemptTimeLeft = 0f;
				Disconnect();
				ctgServer.Logger.Log(GetType().ToString(), "Could not connect to the voice chat server at " + VoiceChatServer());
			} else if (client == null && Time.time >= nextTry) {
				nextTry = Time.time + retryTime;
				Connect();
			}
		}
		timeLeftForConnectAttempt = Mathf.CeilToInt(attemptTimeLeft);

		Talk();
	}

	void OnApplicationQuit () {
		Disconnect();
	}

	private string VoiceChatServer () {
		return ctgVersion.GetSceneVersion().voicechatserver;
	}

	#region Connection
	public bool IsConnected () {
		// Only the server's "session" line counts as connected; an open socket before it does not.
		return sessionID > 0;
	}

	public int GetSessionID () {
		return sessionID;
	}

	private void Connect () {
		// The text after the last colon is the port and the first piece is the host; the port
		// stays 0 when it does not parse.
		string[] address = VoiceChatServer().Split(':');
		int port = 0;
		int.TryParse(address[address.Length - 1], out port);
		TcpClient connection = new TcpClient();
		// Each connection has its own queue, and the thread only ever sees these locals, so a
		// dropped connection's late lines cannot reach the new one.
		Queue<string> queue = new Queue<string>();
		string host = address[0];
		string name = signedInAs;
		client = connection;
		incoming = queue;
		Thread thread = new Thread(() => Run(connection, queue, host, port, name));
		// A background thread does not keep the process alive at quit.
		thread.IsBackground = true;
		thread.Start();
	}

	// the connection's thread: connects and logs in, then queues each line the server sends; null when it ends
	private static void Run (TcpClient connection, Queue<string> queue, string host, int port, string name) {
		try {
			connection.Connect(host, port);
			// This writer only sends the login; the one Send uses is made when "session" arrives.
			StreamWriter login = new StreamWriter(connection.GetStream());
			login.NewLine = "\n";
			login.AutoFlush = true;
			login.WriteLine("login\t" + name);
			StreamReader reader = new StreamReader(connection.GetStream());
			string line;
			while ((line = reader.ReadLine()) != null) {
				lock (queue) {
					queue.Enqueue(line);
				}
			}
		} catch (System.Exception) {
		}
		// Every ending, a refused connect or a Close from Disconnect included, queues one null for
		// Receive to handle on the main thread.
		lock (queue) {
			queue.Enqueue(null);
		}
	}

	private void Disconnect () {
		if (client != null) {
			client.Close();
		}
		client = null;
		writer = null;
		// A fresh queue drops whatever the old thread still sends, its closing null included.
		incoming = new Queue<string>();
		sessionID = 0;
		currentChannel = string.Empty;
		channelList.Clear();
		userList.Clear();
		nvpList.Clear();
	}

	private void Send (string line) {
		if (writer == null) {
			return;
		}
		try {
			// A newline inside a value would otherwise split one message into two.
			writer.WriteLine(line.Replace('\n', ' '));
		} catch (IOException) {
			// the connection's thread sees it end
		}
	}

	private void Receive (string line) {
		if (line == null) {
			// the connection ended, or was never made: a lost server gets a new attempt
			bool wasConnected = IsConnected();
			Disconnect();
			// Only a connection that had a session gets a new ten-second attempt; a failed attempt
			// leaves the running countdown as it is.
			if (wasConnected) {
				ctgServer.Logger.Log(GetType().ToString(), "Lost the voice chat server");
				attemptTimeLeft = connectAttemptTime;
			}
			return;
		}
		string[] f = line.Split('\t');
		if (f[0] == "session") {
			sessionID = int.Parse(f[1]);
			attemptTimeLeft = 0f;
			writer = new StreamWriter(client.GetStream());
			writer.NewLine = "\n";
			writer.AutoFlush = true;
			ctgServer.Logger.Log(GetType().ToString(), "Connected to the voice chat server as " + signedInAs + " (session " + sessionID + ")");
			// A channel asked for before the session is joined now, once.
			if (wantedChannel != string.Empty) {
				SwitchChannel(wantedChannel);
				wantedChannel = string.Empty;
			}
		} else if (f[0] == "users") {
			// the users that stay keep their items (and when they last talked)
			Dictionary<int, ctgServer.UserItem> users = new Dictionary<int, ctgServer.UserItem>();
			// Fields come as id, name pairs; an odd last field is ignored.
			for (int i = 1; i + 1 < f.Length; i += 2) {
				int id = int.Parse(f[i]);
				ctgServer.UserItem item;
				if (!userList.TryGetValue(id, out item)) {
					item = new ctgServer.UserItem();
					item.packetUser = new ctgServer.PacketUser();
					item.packetUser.id = id;
					item.packetUser.name = f[i + 1];
				}
				users[id] = item;
			}
			userList = users;
		} else if (f[0] == "channels") {
			Dictionary<int, ctgServer.ChannelItem> channels = new Dictionary<int, ctgServer.ChannelItem>();
			string mine = string.Empty;
			// Fields come as id, name, comma-separated user ids; an empty id list gives a channel
			// with no users.
			for (int i = 1; i + 2 < f.Length; i += 3) {
				ctgServer.ChannelItem item = new ctgServer.ChannelItem();
				item.packetChannel = new ctgServer.PacketChannel();
				item.packetChannel.id = int.Parse(f[i]);
				item.packetChannel.name = f[i + 1];
				foreach (string id in f[i + 2].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)) {
					item.packetChannel.userList.Add(int.Parse(id));
				}
				channels[item.packetChannel.id] = item;
				// If this session shows in several channels, the last one listed is taken as the
				// current one.
				if (item.packetChannel.userList.Contains(sessionID)) {
					mine = item.packetChannel.name;
				}
			}
			channelList = channels;
			if (mine != currentChannel) {
				currentChannel = mine;
				ctgServer.Logger.Log(GetType().ToString(), "Voice channel: " + (mine == string.Empty ? "none" : mine));
			}
		} else if (f[0] == "nvp" && f.Length > 2) {
			// An empty value removes the name.
			if (f[2] == string.Empty) {
				nvpList.Remove(f[1]);
			} else {
				nvpList[f[1]] = f[2];
			}
		} else if (f[0] == "voice" && f.Length > 2) {
			Hear(int.Parse(f[1]), f[2]);
		}
	}
	#endregion

	#region Settings
	// null is the default device
	public string GetCurrentInputDevice () {
		string device = PlayerPrefs.GetString("voiceChatInputDevice", string.Empty);
		if (device == string.Empty) {
			return null;
		}
		return device;
	}

	public void SetInputDevice (string device) {
		PlayerPrefs.SetString("voiceChatInputDevice", device);
	}

	public int VoiceChatAutoGain () {
		return PlayerPrefs.GetInt("voiceChatAutoGain", 1);
	}

	public void SetVoiceChatAutoGain (int autoGain) {
		PlayerPrefs.SetInt("voiceChatAutoGain", autoGain);
	}

	public int VoiceChatAutoJoinShip () {
		return PlayerPrefs.GetInt("voiceChatAutoJoinShip", 1);
	}
	#endregion

	#region Channels
	// the channels and their users as the server last sent them
	public Dictionary<int, ctgServer.ChannelItem> DupeChannelList () {
		return new Dictionary<int, ctgServer.ChannelItem>(channelList);
	}

	public Dictionary<int, ctgServer.UserItem> DupeUserList () {
		return new Dictionary<int, ctgServer.UserItem>(userList);
	}

	public string CurrentShipChannelName (string shipId) {
		return "quintet_ship|" + shipId;
	}

	// the server moves the player there (and makes the channel if it is new); before the connection, once it is made
	public void SwitchChannel (string channelName) {
		if (!IsConnected()) {
			wantedChannel = channelName;
			return;
		}
		Send("join\t" + channelName);
	}

	public void LeaveChannel (string channelName) {
		if (wantedChannel == channelName) {
			wantedChannel = string.Empty;
		}
		// Before the connection exists Send does nothing, so only the wanted channel is cleared.
		Send("leave\t" + channelName);
	}

	public void LeaveScenarioChannel () {
		LeaveChannelsOfKind("quintet_scenario");
	}

	public void LeaveShipChannel () {
		LeaveChannelsOfKind("quintet_ship");
	}

	private void LeaveChannelsOfKind (string kind) {
		if (wantedChannel.StartsWith(kind)) {
			wantedChannel = string.Empty;
		}
		foreach (ctgServer.ChannelItem item in channelList.Values) {
			if (item.packetChannel.name.StartsWith(kind) && item.packetChannel.userList.Contains(sessionID)) {
				LeaveChannel(item.packetChannel.name);
			}
		}
	}

	public void CheckAutoJoinShipVoiceChat (string teamName) {
		if (VoiceChatAutoJoinShip() == 0) {
			return;
		}
		SwitchChannel(CurrentShipChannelName(teamName));
	}
	#endregion

	#region Name/value pairs
	// persist > 0 keeps the value on the server beyond this session
	public void NVPSet (string name, string value, int persist) {
		// The local value is set even when Send cannot send it.
		nvpList[name] = value;
		Send("nvp\t" + persist + "\t" + name + "\t" + value);
	}

	public string GetNVPValue (string name) {
		if (nvpList.ContainsKey(name)) {
			return nvpList[name];
		}
		return string.Empty;
	}
	#endregion

	#region Voice
	// held: the talk button calls this each frame it is down (the console's Talk button once a press)
	public void SetPushToTalk () {
		if (IsConnected()) {
			// Each call keeps talking for another half second, so a held button must call this at
			// least that often.
			talkTimeLeft = pushToTalkTime;
		}
	}

	// while push-to-talk is held the microphone's new samples go to the others in the channel
	private void Talk () {
		if (talkTimeLeft <= 0f) {
			return;
		}
		string device = GetCurrentInputDevice();
		if (microphone == null) {
			// A looping one-second buffer: at 8000 Hz microphone.samples is 8000.
			microphone = Microphone.Start(device, true, 1, voiceFrequency);
			microphonePosition = 0;
			samplesSent = 0;
			if (microphone == null) {
				talkTimeLeft = 0f;
				ctgServer.Logger.Log(GetType().ToString(), "No microphone: " + device);
				return;
			}
		}
		int position = Microphone.GetPosition(device);
		// Wraps past the buffer's end: last read at 7900, now at 200, gives (200 - 7900 + 8000) %
		// 8000 = 300 new samples.
		int count = (position - microphonePosition + microphone.samples) % microphone.samples;
		if (count > 0) {
			float[] samples = new float[count];
			microphone.GetData(samples, microphonePosition);
			microphonePosition = position;
			Send("voice\t" + Encode(samples));
			samplesSent += count;
		}
		talkTimeLeft -= Time.deltaTime;
		// Losing the connection also stops the microphone.
		if (talkTimeLeft <= 0f || !IsConnected()) {
			talkTimeLeft = 0f;
			Microphone.End(device);
			microphone = null;
			ctgServer.Logger.Log(GetType().ToString(), "Push to talk released: " + samplesSent + " samples sent to " + (currentChannel == string.Empty ? "no channel" : currentChannel));
		}
	}

	// a user's voice packet: drawn as talking, and played at the Voice Chat Volume unless that user is muted
	private void Hear (int id, string data) {
		ctgServer.UserItem user;
		if (!userList.TryGetValue(id, out user)) {
			return;
		}
		// Set even for muted users, so they still show as talking.
		user.lastIncomingVoicePacket = System.DateTime.Now;
		if (ctgGameService.GetSceneGameService().IsMuted(user.packetUser.name)) {
			return;
		}
		float[] samples = Decode(data);
		// Normalize incoming audio: the loudest sample at full scale, a silent packet left silent
		if (VoiceChatAutoGain() == 1) {
			float loudest = 0;
			foreach (float sample in samples) {
				loudest = Mathf.Max(loudest, Mathf.Abs(sample));
			}
			// The loudest > 0 test leaves an all-zero packet alone instead of dividing by zero.
			for (int i = 0; loudest > 0 && i < samples.Length; i++) {
				samples[i] /= loudest;
			}
		}
		AudioClip clip = AudioClip.Create("voice", samples.Length, 1, voiceFrequency, false, false);
		clip.SetData(samples, 0);
		if (voiceSource == null) {
			voiceSource = gameObject.AddComponent<AudioSource>();
		}
		voiceSource.volume = ctgAudioController.GetSceneAudioController().GetVoiceChatVolume();
		// A new packet replaces the one playing; the old clip is destroyed only after the source
		// has let go of it.
		AudioClip previous = voiceSource.clip;
		voiceSource.clip = clip;
		voiceSource.Play();
		if (previous != null) {
			Destroy(previous);
		}
	}

	// 16-bit PCM, little-endian, as base64
	private static string Encode (float[] samples) {
		byte[] data = new byte[samples.Length * 2];
		for (int i = 0; i < samples.Length; i++) {
			// Clamping keeps the product inside a short: 0.5 gives 16383 and 1.5 gives 32767.
			short s = (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
			data[i * 2] = (byte)s;
			data[i * 2 + 1] = (byte)(s >> 8);
		}
		return System.Convert.ToBase64String(data);
	}

	private static float[] Decode (string text) {
		byte[] data = System.Convert.FromBase64String(text);
		float[] samples = new float[data.Length / 2];
		for (int i = 0; i < samples.Length; i++) {
			// The short cast restores the sign of the high byte; an odd last byte is dropped by
			// the halving above.
			samples[i] = (short)(data[i * 2] | data[i * 2 + 1] << 8) / (float)short.MaxValue;
		}
		return samples;
	}
	#endregion
}
