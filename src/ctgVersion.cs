/*
 * Keeps one object alive across scenes that fetches version information over HTTP at Start. The
 * reply is scanned for simple tags, and their contents go into public fields. Parsing also sets
 * the room prefix, can turn SSL on in the game service, and starts a news image download.
 * NeedNewerVersion compares only the integer part before the first dot. VersionForNetworking
 * returns either the server's override or that integer part. GetSceneVersion finds this object by
 * name or creates it.
 */
using UnityEngine;
using System.Collections;

public class ctgVersion : MonoBehaviour {
	
	public string appName = "quintet";
	
	/// <summary>
	/// Comparisons use only the part before the first dot, so "16.1" counts as 16.
	/// </summary>
	public static string thisVersion = "16.1";
	private bool hasNewsImage;
	public bool useSSL;
	
	public string data = string.Empty;
	public string version = string.Empty;
	public string news = string.Empty;
	public string newslink = string.Empty;
	public string newsimage = string.Empty;
	public string splashimage = string.Empty;
	public string splashlink = string.Empty;
	
	public string	latestVersionAndroid = string.Empty;
	public string	latestVersionOUYA = string.Empty;
	public string	latestVersionIOS = string.Empty;
	public string	latestVersionWEB = string.Empty;
	public string	latestVersionDesktop = string.Empty;
	
	public string server = string.Empty;
	/// <summary>
	/// The default stays unless the server sends a non-empty roomprefix.
	/// </summary>
	public string roomPrefix = "sg_";
	public string versionoverride = string.Empty;
	
	public string voicechatserver = string.Empty;
	
	public Texture2D imageTex; 
	
	public string RoomPrefix() {
		return roomPrefix;
	}
	
	private void Start() {
		
		// Kept across scene loads so the fetched fields stay available.
		DontDestroyOnLoad(gameObject);
		ctgServer.Logger.Log(GetType().ToString(),"thisVersion: " + thisVersion);
		ctgServer.Logger.Log(GetType().ToString(),"Connecting to version server...");
		StartCoroutine(GetVersionInfo());
	}
	
	private void Update() {
	}
	
	public static ctgVersion GetSceneVersion() {
		
		// Looks by name, then by clone name, and only then instantiates the resource. That object
		// must carry this component.
		GameObject go = GameObject.Find("Version");
		if (go == null) {
			go = GameObject.Find("Version(Clone)");
			if (go == null) {
				go = (GameObject)Instantiate(Resources.Load(ctgGlobalVariables.resourceVersion));
			}
		}
		ctgVersion v = go.GetComponent<ctgVersion>();
		return v;
	}
	
	public bool NeedNewerVersion() {
		// An empty version means no reply has been parsed, so no update is requested.
		if (version == string.Empty) {
			return false;
		}
		// For example, 16.1 against 17.0 gives 16 < 17, which is true. 16.1 against 16.9 is false.
		if (GetMajorVersion(thisVersion) < GetMajorVersion(version)) {
			return true;
		}
		return false;
	}
	
	public string GetNewVersionURL() {
		// Returns the desktop link whatever the platform.
		string url = latestVersionDesktop;
		return url;
	}
	
	IEnumerator GetVersionInfo() {
		
		hasNewsImage = false;
		
		data = string.Empty;
		
		string url = "http://" + ctgGameService.serviceHost + "/webservices/version.aspx?app=" + appName;
		
		ctgServer.Logger.Log(GetType().ToString(),"Calling www...");
		WWW www = new WWW(url);
		ctgServer.Logger.Log(GetType().ToString(),"Called");
		// Waits until the request finishes before reading error or text.
		yield return www;
		
		// Exceptions during parsing are logged, and fields already set keep their values.
		try {
			if (www.error != null) {
				ctgServer.Logger.LogError(GetType().ToString(),www.error);
			}
			else {
				data = www.text;
				ParseData(data);
			}
		}
		catch (System.Exception ex) {
			ctgServer.Logger.Log(GetType().ToString(),ex);
		}
	}
	
	IEnumerator GetNewsImage() {
		string url = newsimage;
		// A 4x4 placeholder. LoadImageIntoTexture resizes it to the downloaded image.
		imageTex = new Texture2D(4,4,TextureFormat.ARGB32,false);
		WWW www = new WWW(url);
		yield return www;
		www.LoadImageIntoTexture(imageTex);
		hasNewsImage = true;
	}
	
	public bool HasNewsImage() {
		return hasNewsImage;
	}
	
	private void ParseData(string data) {
		
		ctgServer.Logger.Log(GetType().ToString(),"ParseData");
		
		version = GetData(data,"version");
		versionoverride = GetData(data,"versionoverride");
		news = GetData(data,"news");
		// Turns literal backslash-n sequences from the reply into line breaks.
		news = news.Replace("\\n","\n");
		newslink = GetData(data,"newslink");
		newsimage = GetData(data,"newsimage");
		
		splashimage = GetData(data,"splashimage");
		splashlink = GetData(data,"splashlink");
		
		latestVersionIOS = GetData(data,"ios");
		latestVersionAndroid = GetData(data,"android");
		latestVersionOUYA = GetData(data,"ouya");
		latestVersionWEB = GetData(data,"web");
		latestVersionDesktop = GetData(data,"desktop");
		
		server = GetData(data,"server");
		voicechatserver = GetData(data,"voicechatserver");
		
		string rp = GetData(data,"roomprefix").ToLower();
		if (rp != string.Empty) {
			roomPrefix = rp;
		}
		
		string ssl = GetData(data,"ssl").ToLower();
		// Only a case-insensitive "true" turns SSL on. Any other value leaves useSSL as it was.
		if (ssl == "true") {
			useSSL = true;
			ctgGameService gameService = ctgGameService.GetSceneGameService();
			gameService.UseSSL();
		}
			
		if (newsimage != string.Empty) {
			StartCoroutine(GetNewsImage());
		}
	}
	
	private string GetData(string data, string nodeName) {
		// Uses the first occurrence of each tag, and the open tag must start after index 0. For
		// example, "<r><version>16.2</version></r>" gives "16.2", and a missing tag gives an empty
		// string.
		int pos1 = data.IndexOf("<"+nodeName+">");
		int pos2 = data.IndexOf("</"+nodeName+">");
		if (pos1 > 0 && pos2 > 0) {
			string str = data.Substring(pos1,pos2-pos1);
			str = str.Replace("<"+nodeName+">",string.Empty);
			return str.Trim();
		}
		return string.Empty;
	}
	
	private int GetMajorVersion(string version) {
		
		if (version == string.Empty) {
			return 0;
		}
		int pos = version.IndexOf(".");
		if (pos < 0) {
			pos = version.Length;
		}
		// Takes the text before the first dot, or the whole string if there is no dot. Non-numeric
		// text becomes 0.
		string higher = version.Substring(0,pos).Replace(".",string.Empty);
		return CheckInt(higher);
	}
	
	public string VersionForNetworking() {
		// The override is used only when it is longer than one character. "7" is ignored, while
		// "17" is used.
		if (versionoverride.Length > 1) {
			return versionoverride;
		}
		return GetMajorVersion(thisVersion).ToString();
	}
	
	private int CheckInt(string s) {
		int val = 0;
		// On failure TryParse leaves 0, so bad input yields 0.
		int.TryParse(s,out val);
		return val;
	}
	
	private float CheckFloat(string s) {
		float val = 0.0f;
		float.TryParse(s,out val);
		return val;
	}
}
