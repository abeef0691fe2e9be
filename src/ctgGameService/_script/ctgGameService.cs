/*
 * Every POST goes through Request, which adds the action, session key and client version, then
 * hands a WWW to the WaitForReply coroutine. That coroutine logs transport failures and calls
 * either the error handler or the reply handler. JSON replies usually pass through ReadReply,
 * which turns an unreadable body or an "error" field into errorPending. What the service grants
 * (session key, name, moderator flags, friend and mute lists) is kept in fields, and many requests
 * return silently when there is no session. Fetched files feed the UI builder, the score screen,
 * event scripts and the GM scenario list. SendToEventSystem passes object messages to a remote
 * event server or to a locally parsed event document.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The client of the maker's web services: accounts, chat, custom scenarios, the map web API, feedback, skin and
// script files, and the event system. The services answer JSON objects ("error" says what went wrong), chat lists
// and files come as plain text. When a service cannot be reached the request takes the error path.
public class ctgGameService : MonoBehaviour {
	// where the maker's web services are (host[:port]); ctgVersion asks the same host
	public static string serviceHost = "version-server.example";
	/// <summary>
	/// Built on every read, so a change to serviceHost reaches all later URLs; ServiceURL adds the
	/// scheme.
	/// </summary>
	public static string serviceAddress { get { return serviceHost + "/webservices/gameservice.aspx"; } }

	public string userName = string.Empty;
	public bool isGuest = false;
	public bool isSYSOP = false;
	public bool isCHATMOD = false;
	public string rankInitials = string.Empty;
	public string factionInitials = string.Empty;
	/// <summary>
	/// Written by ReadReply, by the connection error handler and by a successful redeem; this class
	/// never clears it.
	/// </summary>
	public string errorPending = string.Empty;

	// purchases: nothing here grants them, only a test sets these
	public bool isUpdated = false;
	public bool hasTrio = false;

	public bool webAPILoginSuccessful = false;
	public bool ignoreMinShipsAndTeams = false;

	public string chatData = string.Empty;
	public string userSessionList = string.Empty;
	public string broadcastPendingMsgID = string.Empty;
	public string broadcastPendingUsername = string.Empty;
	public string broadcastPendingMessage = string.Empty;

	/// <summary>
	/// The raw "scenarios" list, replaced on each successful list reply.
	/// </summary>
	public List<object> customScenarios = null;
	public List<ctgGameType> customList = new List<ctgGameType>();
	/// <summary>
	/// Raw scenario JSON text keyed by scenario id.
	/// </summary>
	public Dictionary<string, string> customScenarioFileData = new Dictionary<string, string>();

	public string currentScript = string.Empty;
	public Dictionary<string, ctgEventScript> scriptList = new Dictionary<string, ctgEventScript>();

	public string EventServerAddress = string.Empty;
	/// <summary>
	/// Saved as ints; the event system acts only when the value is above 0.
	/// </summary>
	public int eventSystemEnabled = 0;
	public int processAllShipMessages = 0;

	private bool loggedIn = false;
	private bool useSSL = false;
	/// <summary>
	/// Empty means there is no session; many requests check for this and send nothing.
	/// </summary>
	private string sessionKey = string.Empty;
	private List<string> muteList = new List<string>();
	private List<string> friendList = new List<string>();
	private string customHTML = string.Empty;
	private string customCSS = string.Empty;
	private selveNix.ctgEventDocument eventDocument = null;
	/// <summary>
	/// The script text last parsed, so the event document is rebuilt only when the saved text
	/// changes.
	/// </summary>
	private string eventDocumentSource = string.Empty;

	private delegate void TextHandler (string text);

	public static ctgGameService GetSceneGameService () {
		GameObject go = ctgSceneController.GetSceneControllerGameObject();
		if (go == null) {
			return null;
		}
		return go.GetComponent<ctgGameService>();
	}

	void Awake () {
		EventServerAddress = PlayerPrefs.GetString("EventServerAddress", string.Empty);
		eventSystemEnabled = PlayerPrefs.GetInt("eventSystemEnabled", 0);
		processAllShipMessages = PlayerPrefs.GetInt("processAllShipMessages", 0);
	}

	#region Requests
	public void UseSSL () {
		useSSL = true;
	}

	private string ServiceURL () {
		if (useSSL) {
			// Once UseSSL is called, every later request uses https; nothing in this class turns
			// it back off.
			return "https://" + serviceAddress;
		}
		return "http://" + serviceAddress;
	}

	private static string Escape (string s) {
		// Used for the query-string URLs built by WebAPI and RequestFile.
		return System.Uri.EscapeDataString(s);
	}

	private void Request (string action, WWWForm form, TextHandler onReply, TextHandler onError) {
		form.AddField("action", action);
		form.AddField("session", sessionKey);
		form.AddField("version", ctgVersion.thisVersion);
		// Returns at once; the handlers run later, from the coroutine, once the reply arrives.
		StartCoroutine(WaitForReply(action, new WWW(ServiceURL(), form), onReply, onError));
	}

	IEnumerator WaitForReply (string what, WWW www, TextHandler onReply, TextHandler onError) {
		yield return www;
		// Only transport failures take the error path. A service "error" field arrives as a normal
		// reply for ReadReply to handle, and null handlers are skipped.
		if (!string.IsNullOrEmpty(www.error)) {
			ctgServer.Logger.LogError(GetType().ToString(), what + ": " + www.error);
			if (onError != null) {
				onError(www.error);
			}
		} else if (onReply != null) {
			onReply(www.text);
		}
	}

	private void ShowConnectionError (string error) {
		errorPending = "Error connecting to Quintet server. (" + error + ")";
	}

	private void ChatError (string error) {
		ctgChat chat = ctgChat.GetSceneChat();
		if (chat != null) {
			chat.AddErrorMessage(error);
		}
	}

	// null when the service said no; its reason waits in errorPending
	private Dictionary<string, object> ReadReply (string text) {
		Dictionary<string, object> reply = ctgGlobalVariables.GetDictionaryFromJson(text);
		if (reply == null) {
			errorPending = "Quintet server sent an unreadable reply.";
			return null;
		}
		// A reply whose "error" value reads empty counts as success.
		string error = ctgGameType.GetString(reply, "error");
		if (error != string.Empty) {
			errorPending = error;
			return null;
		}
		return reply;
	}
	#endregion

	#region Accounts
	public bool IsLoggedIn () {
		return loggedIn;
	}

	// an account's or a guest's session with the service
	public bool HasSession () {
		return sessionKey != string.Empty;
	}

	public bool IsUpgraded () {
		return isUpdated;
	}

	public bool HasTrio () {
		return hasTrio;
	}

	// a guest plays under the network player name ("Guest1234"), without an account
	public void ForceGuestLogin () {
		loggedIn = false;
		// The guest has no session until GuestLogin's reply brings one.
		sessionKey = string.Empty;
		isGuest = true;
		isSYSOP = false;
		isCHATMOD = false;
		userName = ctgNetworkController.GetPlayerName();
		if (string.IsNullOrEmpty(userName)) {
			// Unity's integer Random.Range excludes the upper bound, so names run from Guest1 to
			// Guest9998.
			userName = "Guest" + Random.Range(1, 9999);
		}
	}

	// online, the guest also asks for a chat session
	public void GuestLogin () {
		ForceGuestLogin();
		WWWForm form = new WWWForm();
		form.AddField("username", userName);
		// The reply is read without ReadReply, so an error field leaves sessionKey and
		// errorPending untouched, and a failed request is only logged.
		Request("guestlogin", form, text => {
			Dictionary<string, object> reply = ctgGlobalVariables.GetDictionaryFromJson(text);
			if (reply != null) {
				sessionKey = ctgGameType.GetString(reply, "session");
			}
		}, null);
	}

	public void RequestLogin (string login, string password, bool rememberMe) {
		WWWForm form = new WWWForm();
		form.AddField("login", login);
		form.AddField("password", password);
		// The lambda carries rememberMe through to LoggedIn.
		Request("login", form, text => LoggedIn(text, rememberMe), ShowConnectionError);
	}

	public void RequestSignup (string login, string email, string password, bool rememberMe) {
		WWWForm form = new WWWForm();
		form.AddField("login", login);
		form.AddField("email", email);
		form.AddField("password", password);
		Request("signup", form, text => LoggedIn(text, rememberMe), ShowConnectionError);
	}

	// logs in again with the key a remembered login left
	public void AutoLogin () {
		string loginKey = PlayerPrefs.GetString("loginKey", string.Empty);
		if (loginKey == string.Empty) {
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("key", loginKey);
		// Automatic login always stores the refreshed key, and a failure is only logged.
		Request("autologin", form, text => LoggedIn(text, true), null);
	}

	private void LoggedIn (string text, bool rememberMe) {
		Dictionary<string, object> reply = ReadReply(text);
		if (reply == null) {
			return;
		}
		loggedIn = true;
		isGuest = false;
		sessionKey = ctgGameType.GetString(reply, "session");
		userName = ctgGameType.GetString(reply, "username");
		isSYSOP = ctgGameType.GetBool(reply, "sysop", false);
		isCHATMOD = ctgGameType.GetBool(reply, "chatmod", false);
		rankInitials = ctgGameType.GetString(reply, "rank");
		factionInitials = ctgGameType.GetString(reply, "faction");
		friendList = NameList(ctgGameType.GetList(reply, "friends"));
		muteList = NameList(ctgGameType.GetList(reply, "muted"));
		if (rememberMe) {
			// Without rememberMe, any previously saved key stays as it was.
			PlayerPrefs.SetString("loginKey", ctgGameType.GetString(reply, "key"));
		}
		ctgNetworkController ctgNet = ctgNetworkController.GetSceneNetworkController();
		if (ctgNet != null) {
			// The network player name follows the account name.
			ctgNet.SetPlayerName(userName);
		}
	}

	private static List<string> NameList (List<object> names) {
		List<string> list = new List<string>();
		if (names != null) {
			foreach (object o in names) {
				// Names are stored in lower case, and IsFriend and IsMuted lower their argument
				// too, so matching ignores case.
				list.Add(o.ToString().ToLower());
			}
		}
		return list;
	}

	public void Logout () {
		// Runs first: the form picks up sessionKey when it is built, and RequestTerminateSession
		// sends nothing once the key is empty.
		RequestTerminateSession();
		loggedIn = false;
		isGuest = false;
		sessionKey = string.Empty;
		userName = string.Empty;
		isSYSOP = false;
		isCHATMOD = false;
		rankInitials = string.Empty;
		factionInitials = string.Empty;
		friendList.Clear();
		muteList.Clear();
		// With the saved key cleared, AutoLogin does nothing.
		PlayerPrefs.SetString("loginKey", string.Empty);
	}

	public void RequestTerminateSession () {
		if (sessionKey == string.Empty) {
			return;
		}
		Request("logout", new WWWForm(), null, null);
	}

	// the map web API has a login of its own, by account or by ship name
	public void WebAPILogin (string login, string password, string console) {
		WWWForm form = new WWWForm();
		form.AddField("login", login);
		form.AddField("password", password);
		form.AddField("console", console);
		Request("webapilogin", form, WebAPILoggedIn, ShowConnectionError);
	}

	public void WebAPIQLogin (string shipName, string console) {
		WWWForm form = new WWWForm();
		form.AddField("ship", shipName);
		form.AddField("console", console);
		Request("webapiqlogin", form, WebAPILoggedIn, ShowConnectionError);
	}

	private void WebAPILoggedIn (string text) {
		if (ReadReply(text) != null) {
			// Only set to true here; this class never resets it.
			webAPILoginSuccessful = true;
		}
	}

	public void RequestRedeem (string code) {
		WWWForm form = new WWWForm();
		form.AddField("code", code);
		Request("redeem", form, text => {
			// purchases stay in force: the answer is shown, nothing is unlocked by a key
			Dictionary<string, object> reply = ReadReply(text);
			if (reply != null) {
				errorPending = ctgGameType.GetString(reply, "message");
			}
		}, ShowConnectionError);
	}

	public string GetSystemAbbrev () {
		// The first matching check wins, and anything unmatched reports "PC".
		if (ctgGlobalVariables.IsOUYA()) return "OUYA";
		if (ctgGlobalVariables.IsIOS()) return "IOS";
		if (ctgGlobalVariables.IsAndroid()) return "AND";
		if (ctgGlobalVariables.IsWebPlayer()) return "WEB";
		if (ctgGlobalVariables.IsMac()) return "MAC";
		if (ctgGlobalVariables.IsLinux()) return "LIN";
		return "PC";
	}
	#endregion

	#region Friends and mutes
	public bool IsFriend (string name) {
		return friendList.Contains(name.ToLower());
	}

	public bool IsMuted (string name) {
		return muteList.Contains(name.ToLower());
	}

	public void UpdateFriend (string name, int isFriend) {
		UpdateNameList(friendList, "updatefriend", name, isFriend);
	}

	public void UpdateMute (string name, int isMuted) {
		UpdateNameList(muteList, "updatemute", name, isMuted);
	}

	private void UpdateNameList (List<string> list, string action, string name, int on) {
		// Removing before adding keeps at most one copy. A value of 0 or less only removes. The
		// local list changes even with no session.
		list.Remove(name.ToLower());
		if (on > 0) {
			list.Add(name.ToLower());
		}
		if (sessionKey == string.Empty) {
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("value", on.ToString());
		Request(action, form, null, null);
	}
	#endregion

	#region Chat
	// the reply is the chat text: "chat|id|user|message", "userSessionList|..." and "chatPingList|..." lines;
	// the request says where the player is for the user list: its server, and in a game the scenario and station
	public void RequestChatList () {
		if (sessionKey == string.Empty) {
			return;
		}
		WWWForm form = new WWWForm();
		// Index into the name table with the network controller's current server.
		form.AddField("server", ctgNetworkController.serverArrayNames[ctgNetworkController.GetSceneNetworkController().currentServer]);
		// The location and occupation fields are sent only during gameplay.
		if (ctgSceneController.GetSceneController().GetCurrentScene() == "gamePlay") {
			ctgGlobalVariables ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
			form.AddField("location", ctgGlobal.GetGameType().gameName);
			form.AddField("occupation", ctgGlobal.Get("consoleName"));
		}
		// The whole chat text is replaced on each reply.
		Request("chatlist", form, text => { chatData = text; }, null);
	}

	public void RequestChatAdd (string channel, string toUser, string chatMsgID, string msg) {
		if (sessionKey == string.Empty) {
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("channel", channel);
		form.AddField("to", toUser);
		form.AddField("id", chatMsgID);
		form.AddField("msg", msg);
		Request("chatadd", form, null, null);
	}

	public void RequestShadowban (string name) {
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		// ReadReply is called only so that a refusal lands in errorPending.
		Request("shadowban", form, text => ReadReply(text), ShowConnectionError);
	}

	// a moderator's broadcast waits in a message box until it is acknowledged
	public bool HandleBroadcast () {
		if (broadcastPendingMessage == string.Empty) {
			return false;
		}
		UIHelper ui = UIHelper.GetSceneUIHelper();
		// Returns true on every call while a broadcast is waiting, including the call in which OK
		// clears it.
		if (ui.Message(broadcastPendingUsername + ": " + broadcastPendingMessage, true, "OK", string.Empty) == UIHelper.MessageResults.OK) {
			broadcastPendingMessage = string.Empty;
		}
		return true;
	}

	public void RequestFeedback (string message) {
		WWWForm form = new WWWForm();
		form.AddField("username", userName);
		form.AddField("msg", message);
		Request("feedback", form, text => ReadReply(text), ShowConnectionError);
	}
	#endregion

	#region Statistics
	public void RequestLaunch (string shipName, string shipType, string gameName, string factionName) {
		WWWForm form = new WWWForm();
		form.AddField("ship", shipName);
		form.AddField("shiptype", shipType);
		form.AddField("game", gameName);
		form.AddField("faction", factionName);
		SendStatistic("launch", form);
	}

	public void RequestBattle (string winner, string loser) {
		WWWForm form = new WWWForm();
		form.AddField("winner", winner);
		form.AddField("loser", loser);
		SendStatistic("battle", form);
	}

	public void RequestSuccess (string missionName) {
		WWWForm form = new WWWForm();
		form.AddField("mission", missionName);
		SendStatistic("success", form);
	}

	// only an account keeps statistics
	private void SendStatistic (string action, WWWForm form) {
		// Guests and sessions without an account send nothing.
		if (!loggedIn) {
			return;
		}
		Request(action, form, null, null);
	}
	#endregion

	#region Custom scenarios
	public void RequestCustomScenarioList () {
		Request("scenariolist", new WWWForm(), text => {
			Dictionary<string, object> reply = ReadReply(text);
			if (reply != null) {
				customScenarios = ctgGlobalVariables.GetListFromDict(reply, "scenarios");
			}
		}, ShowConnectionError);
	}

	// the reply is the scenario's JSON; nothing for a scenario that is not a custom one (the menu asks for every scenario it joins)
	public void RequestCustomScenarioDetails (string id) {
		WWWForm form = new WWWForm();
		form.AddField("id", id);
		Request("scenario", form, text => {
			// An empty reply means the scenario is not a custom one. What is stored is the raw
			// text, not the parsed dictionary.
			if (text != string.Empty && ReadReply(text) != null) {
				SetDetails(id, text);
			}
		}, ShowConnectionError);
	}

	public void SetDetails (string id, string details) {
		// Empty details never overwrite an entry already stored.
		if (details == string.Empty) {
			return;
		}
		customScenarioFileData[id] = details;
	}
	#endregion

	#region Map web API
	public void WebAPI (string what, string name, ctgInterface iface, string extra) {
		// This is a GET with no version field. The extra text is appended as it is, so the caller
		// supplies its own "&" and escaping.
		string url = ServiceURL() + "?action=webapi&what=" + Escape(what) + "&name=" + Escape(name) + "&session=" + Escape(sessionKey) + extra;
		StartCoroutine(WaitForReply("webapi " + what, new WWW(url), WebAPIReply, null));
	}

	// a sector's locations fill in the current map
	private void WebAPIReply (string text) {
		// Read without ReadReply, so an error reply changes nothing and sets no errorPending.
		Dictionary<string, object> reply = ctgGlobalVariables.GetDictionaryFromJson(text);
		if (reply == null) {
			return;
		}
		List<object> locations = ctgGameType.GetList(reply, "locations");
		ctgGameType gameType = ctgGlobalVariables.GetSceneGlobalVariables().GetGameType();
		if (locations == null || gameType == null || gameType.map == null) {
			return;
		}
		// The locations become a map for the current room, whose entries are merged into the
		// scenario's map, which is then marked as loaded.
		ctgMap sector = new ctgMap(gameType.roomName, locations);
		gameType.map.UpdateLocations(sector.GetLocationDictionary());
		gameType.map.homeLoaded = true;
	}
	#endregion

	#region Files: skins and scripts
	private void RequestFile (string fileName, TextHandler onFile) {
		string url = ServiceURL() + "?action=file&name=" + Escape(fileName) + "&session=" + Escape(sessionKey);
		// File failures are reported in chat rather than in errorPending.
		StartCoroutine(WaitForReply("file " + fileName, new WWW(url), onFile, error => ChatError("Could not load " + fileName + ": " + error)));
	}

	public void LoadHTML (string fileName) {
		// Whichever of the HTML and CSS arrives first is shown with the default for the other; the
		// second arrival rebuilds the document with both.
		RequestFile(fileName, text => { customHTML = text; ShowCustomDocument(); });
	}

	public void LoadCSS (string fileName) {
		RequestFile(fileName, text => { customCSS = text; ShowCustomDocument(); });
	}

	private void ShowCustomDocument () {
		ctgUIBuilder uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
		if (uiBuilder != null) {
			// a skin's missing part is the default one's, as the builder's own skin from the options
			uiBuilder.SetDocumentSimple(customHTML == string.Empty ? uiBuilder.GetDefaultHTML() : customHTML, customCSS == string.Empty ? uiBuilder.GetDefaultCSS() : customCSS);
		}
	}

	public void LoadScoreHTML (string fileName) {
		// Stored on the global variables for the score screen, replacing any earlier text.
		RequestFile(fileName, text => { ctgGlobalVariables.GetSceneGlobalVariables().customScoreHTML = text; });
	}

	public void LoadScoreCSS (string fileName) {
		RequestFile(fileName, text => { ctgGlobalVariables.GetSceneGlobalVariables().customScoreCSS = text; });
	}

	// an event script runs its [start] event (else its first, else its lines as they are)
	public void LoadAndExecute (string fileName) {
		RequestFile(fileName, text => {
			ctgEventScript es = new ctgEventScript(fileName, text);
			// Loading the same file name again replaces the earlier script object.
			scriptList[fileName] = es;
			currentScript = fileName;
			ctgEvent ev = null;
			foreach (KeyValuePair<string, ctgEvent> pair in es.eventList) {
				// The first event is taken, then replaced by "start" if that key turns up; with no
				// events ev stays null.
				if (ev == null || pair.Key == "start") {
					ev = pair.Value;
				}
			}
			ctgAction action = ctgAction.GetSceneActionController();
			// The coroutine runs on the action controller, so its lifetime follows that object.
			action.StartCoroutine(action.ParseEventScript(es, ev, text, null, null));
		});
	}

	public void ResetScripts () {
		foreach (ctgEventScript es in scriptList.Values) {
			es.Reset();
		}
	}

	// a GM's scenario joins the "gmcustom" list
	public void LoadGMScript (string fileName) {
		if (fileName == string.Empty) {
			ChatError("File name can not be blank");
			return;
		}
		RequestFile(fileName, text => {
			ctgGameType gameType = new ctgGameType();
			gameType.ParseCustomScenario(text);
			gameType.category = "gmcustom";
			// A reload with the same id replaces the earlier entry instead of adding a duplicate.
			customList.RemoveAll(g => g.id == gameType.id);
			customList.Add(gameType);
			SetDetails(gameType.id, text);
			ctgChat chat = ctgChat.GetSceneChat();
			if (chat != null) {
				chat.AddLogMessage("Loaded GM scenario: " + gameType.gameName);
			}
		});
	}
	#endregion

	#region Event system
	public string BuildFromGlobals (string what) {
		Dictionary<string, object> values = new Dictionary<string, object>();
		ctgGlobalVariables ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		if (ctgGlobal.dictionary != null) {
			foreach (KeyValuePair<string, string> pair in ctgGlobal.dictionary) {
				values[pair.Key] = pair.Value;
			}
		}
		// Set after the copy, so it overrides any global that is also named "what".
		values["what"] = what;
		return ctgServer.Json.ToJson(values);
	}

	// an object's message goes as "interface|tag|id|name|message"; the event server gets it when one is set,
	// otherwise this machine's event script (PlayerPrefs "eventScript") runs the actions its triggers name
	public void SendToEventSystem (ctgInterface iface, string msg) {
		if (eventSystemEnabled <= 0) {
			return;
		}
		string line = msg;
		if (iface != null) {
			// For example, tag "Ship", id 7, name "Alpha" and message "docked" give
			// "interface|Ship|7|Alpha|docked".
			line = "interface|" + iface.tag + "|" + iface.ObjectID() + "|" + iface.GetObjectName() + "|" + msg;
		}
		if (EventServerAddress != string.Empty) {
			string url = EventServerAddress;
			if (!url.StartsWith("http")) {
				url = "http://" + url;
			}
			WWWForm form = new WWWForm();
			form.AddField("msg", line);
			// Sent without handlers, so any answer is ignored and failures are only logged.
			StartCoroutine(WaitForReply("event system", new WWW(url, form), null, null));
			return;
		}
		string script = PlayerPrefs.GetString("eventScript", string.Empty);
		// Both start empty, so when no script is saved nothing is parsed and eventDocument stays
		// null.
		if (script != eventDocumentSource) {
			eventDocumentSource = script;
			string log;
			eventDocument = selveNix.ctgEventDocument.FromJSONString(script, out log);
			ctgServer.Logger.Log(GetType().ToString(), log);
		}
		string type, tag, message;
		if (eventDocument == null || !selveNix.ctgEventDocument.ParseInput(line, out type, out tag, out message)) {
			return;
		}
		foreach (selveNix.ctgEventTrigger trigger in eventDocument.triggerList.Values) {
			// Every trigger that matches fires, not just the first one.
			if (!trigger.Evaluate(tag, message)) {
				continue;
			}
			selveNix.ctgEventAction action = eventDocument.GetAction(trigger.action);
			if (action != null) {
				// Each matching trigger gets a new handler holding the document and its action; no
				// reference to it is kept here.
				new selveNix.ctgEventSystemHandler(eventDocument, action);
			}
		}
	}
	#endregion
}
