/*
 * Runs the in-game text chat. It keeps six message channels, takes server chat lines from the game
 * service's chatData and files them into those channels, and draws the chat in one of two ways: as
 * HTML pushed into the UI builder, or with Unity's immediate-mode GUI. Update polls and parses
 * incoming lines every frame. OnGUI uses the builder path when inside a room with useBuilder set,
 * and the GUILayout path otherwise. Outgoing text goes through SendMsg, which first offers it to
 * ParseMessage as a slash command and only sends it over the network when no command takes it.
 * Start and OnGUI both call Initialize if it has not run yet.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

public class ctgChat : MonoBehaviour
{
	/// <summary>
	/// Must equal the number of ChannelType members, because a ChannelType cast to int indexes
	/// channelList and channelColors directly.
	/// </summary>
	public const int CHANNEL_COUNT = 6;

	/// <summary>
	/// The numeric values are array indexes, so reordering or renumbering members changes which
	/// channel slot and colour each type uses.
	/// </summary>
	public enum ChannelType
	{
		Global=0,
		Activity=1,
		Fleet=2,
		Team=3,
		Local=4,
		Ship=5		
	}

	private ctgAudioController ctgAudio;
	private ctgNetworkController ctgNet;
	private ctgNetworkProperties ctgNetProp;
	private UIHelper ctgUIHelper;
	private ctgUIBuilder uiBuilder;
	private ShipConsole shipConsole;
	private ctgGameService gs;
	private ctgJoystick joystick;
	private ctgGlobalVariables ctgGlobal;
	private ctgMainMenu mainMenu;
	private ctgOptions options;
	private ctgSceneController sceneController;
	private ctgClientController clientController;

	/// <summary>
	/// Set by HandleEvents for the current IMGUI event when Return, KeypadEnter, a click on the
	/// text field or a keyboard request from the popup arrives; DrawChat and SendMsg read it later
	/// in the same event.
	/// </summary>
	private bool justHitEnter;
	
	private GUIStyle messageBox;
	private GUIStyle messagePrompt;
	private GUIStyle playerNameText;
	private GUIStyle playerText;

	public bool initialized=false;
	/// <summary>
	/// Selects the channel whose messages are drawn and which SendMsg targets; the header buttons,
	/// the popup and SetCurrentChannel change it.
	/// </summary>
	public ChannelType currentChannel=ChannelType.Local;
	private int MaxMessages=4;
	private int MessageBuffer=25;

	/// <summary>
	/// Public value the rendering code here never reads.
	/// </summary>
	public float chatalpha=0.7f;
	private int chatWidth=860;
	private int chatXOffset=10;
	private int chatYOffset=8;

	/// <summary>
	/// One ctgChatChannel per ChannelType, created in Initialize and recreated by InitMessages.
	/// </summary>
	ctgChatChannel[] channelList=new ctgChatChannel[CHANNEL_COUNT];
	/// <summary>
	/// Header text colours per channel; Initialize sets all to white, then Activity, Local and Ship
	/// get their own colours.
	/// </summary>
	Color[] channelColors=new Color[CHANNEL_COUNT];

	private ctgAction actionController;
	/// <summary>
	/// True while the popup's Record button is held; DisplayPopup closes the popup on the first
	/// frame after release, and OnGUI clears it whenever the chat box is hidden.
	/// </summary>
	public bool recordButtonPressed=false;
	private bool isMobile=false;
		
	/// <summary>
	/// Seconds until the next chat-list request. It counts down only while no chat data is waiting,
	/// and SendMsg resets it to chatPollTime so the next poll comes a full interval after a send.
	/// </summary>
	private float chatPollTimeLeft=0.0f;
	private float chatPollTime=5.0f;
	private ctgFadeInOut infoBlink=new ctgFadeInOut(2.0f, 0.3f);
	
	/// <summary>
	/// Public one-shot request: Update consumes it and asks the UI builder to refresh its chat
	/// scroller once.
	/// </summary>
	public bool updateScroll=false;
	private ctgScrollBar chatListScrollBar;

	private float boxSpacer=1;
	
	private float xScale=1.0f;
	private float yScale=1.0f;
	/// <summary>
	/// Last channel-ping list received from the server, shown in place of the channel buttons when
	/// outside a room with the Global channel selected.
	/// </summary>
	private string chatPingList=string.Empty;
	private bool hasKeyboard=true;
	public bool center=false;

	/// <summary>
	/// Public rectangle this class never updates.
	/// </summary>
	public Rect recordButtonRect=new Rect(0,0,1,1);

	/// <summary>
	/// Screen rectangle of the chat background from the last IMGUI frame that drew it.
	/// </summary>
	public Rect lastChatRect=new Rect(0,0,1,1);

	GUIStyle messageField;
	GUIStyle messageToggle;
	GUIStyle messageToggleRight;

	public bool displayPopup=false;

	/// <summary>
	/// Placeholder shown in the empty text field. Several methods compare messageToSend against it,
	/// so it must not change between drawing and sending; Initialize swaps it for a mobile wording
	/// and runs it through LanguageFilter once.
	/// </summary>
	string defaultText="press enter and start typing";
	Vector2 scrollPos=Vector2.zero;

	/// <summary>
	/// Starts off-screen so a click cannot hit the text field before DrawChat records the field's
	/// real rectangle on the first Repaint.
	/// </summary>
	Rect textFieldRect=new Rect(-100,-100,1,1);

	/// <summary>
	/// Order of the popup controls for joystick navigation; chatPopupListIndex points into this
	/// array, and each button in DisplayPopup compares its own name against the selected entry.
	/// </summary>
	string[] chatPopupList=new string[]{"btnChatPopupQuickChat",
		"btnChatPopupEveryone","btnChatPopupYourShip","btnChatPopupRecord",
		"btnChatPopupClose"};

	public int lastTotalRowsDisplayed=0;
	
	/// <summary>
	/// Set to 2 by HandleChatSend. The next Return seen by CheckEnter only clears it to 0 and does
	/// not refocus, so the Enter that sent a message does not reopen the text box.
	/// </summary>
	int pendingmunge=0;

	float lastyScale;
	/// <summary>
	/// Text currently in the IMGUI field. It can hold defaultText while the field shows the
	/// placeholder, and SendMsg empties it after every send or command.
	/// </summary>
	string messageToSend=string.Empty;

	/// <summary>
	/// False until the first Enter, click or send. While false, an empty messageToSend is refilled
	/// with the placeholder on each draw.
	/// </summary>
	bool hasSentMessage=false;
	bool displayMessageEntry=false;
	
	bool shipChat=false;

	int chatPopupListIndex=0;

	/// <summary>
	/// Set by the popup's Region and Ship buttons so the next HandleEvents acts as if the text
	/// field had been clicked.
	/// </summary>
	bool chatKeyboardRequested=false;

	ctgScrollBar chatScrollBar;
	float chatScrollHeight=224;
	/// <summary>
	/// Messages drawn in the last DrawChatText pass; OnGUI uses it to decide whether to draw the
	/// scroll bar.
	/// </summary>
	int totalDisplayed;
	/// <summary>
	/// Estimated wrapped rows for the same pass: one per message plus one more for plain text of 50
	/// characters or longer.
	/// </summary>
	int totalRowsUsedForReal;

	public float lastChatTextHeight=0;

	bool stopDamnIt=false;
	
	/// <summary>
	/// Lazy initialization; OnGUI makes the same check, so whichever Unity calls first sets up the
	/// scene references.
	/// </summary>
	void Start() 
	{
		if (initialized == false)
		{
			Initialize();
		}	
	}

	public void SetMainMenu(ctgMainMenu mainMenu)
	{
		this.mainMenu=mainMenu;
	}

	/// <summary>
	/// Per-frame work: consumes the scroll-refresh flag, advances the blink fade, processes server
	/// chat data, and, only in a room with the builder UI, checks Return to focus the builder's
	/// text box.
	/// </summary>
	void Update() 
	{
		if (this.updateScroll)
		{
			this.updateScroll=false;
			this.uiBuilder.UpdateChatScroller(true);
		}

		infoBlink.UpdateFade();

		CheckGlobalChannel();

		bool inRoom=ctgNet.InRoom();

		if (inRoom == true)
		{
			if (this.ctgUIHelper.useBuilder == true)
			{
				CheckEnter();
			}
		}
	}

	void CheckErrorLogs()
	{
		if (gs == null)
		{
			return;
		}

		string un=gs.userName.ToLower();

		if (un != "dev_one" && un != "dev_two")
		{
			return;
		}

		ctgSteamManager steamManager=ctgSteamManager.GetSceneSteamManager();

		if (steamManager.pendingErrors != null)
		{
			if (steamManager.pendingErrors.Count > 0)
			{
				foreach (string e in steamManager.pendingErrors)
				{
					AddMessage(ChannelType.Global, e);
				}
				steamManager.pendingErrors.Clear();
			}
		}
	}

	/// <summary>
	/// Lowercases and trims a display name and drops a leading bracketed tag, e.g. "[Abc] Foo "
	/// becomes "foo". A name starting with "[" but lacking "]" comes back lowercased and trimmed
	/// with the bracket kept. The i &lt;= 0 test can only catch the missing-bracket case, because
	/// index 0 is the "[" itself.
	/// </summary>
	string NameWithoutStuff(string s)
	{
		string ss=s.ToLower().Trim();

		if (!ss.StartsWith("["))
		{
			return ss;
		}

		int i=ss.IndexOf("]");

		if (i <= 0)
		{
			return ss;
		}

		ss=ss.Substring(i+1).Trim();

		return ss;
	}

	/// <summary>
	/// Consumes gs.chatData, which holds newline-separated records with '|'-separated fields. When
	/// nothing is waiting, it counts the poll timer down and asks the game service for a new list
	/// each time the timer reaches zero.
	/// </summary>
	void CheckGlobalChannel()
	{
		// The clamp keeps the timer between 0 and chatPollTime. With chatPollTime 5 and frames of
		// 0.02 s it takes 250 frames to hit exactly 0, which the equality test below relies on.
		chatPollTimeLeft=Mathf.Clamp(chatPollTimeLeft-Time.deltaTime, 0, chatPollTime);
		
		if (this.gs.chatData != string.Empty)
		{
			string[] lines=gs.chatData.Split(new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
			
			// Cleared before the lines are processed so the next poll's data is never mixed with
			// this batch.
			gs.chatData=string.Empty;

			foreach (string l in lines)
			{
				string[] parts=l.Split(new char[]{'|'});

				if (parts[0] == "userSessionList")
				{
					// Everything after the first "userSessionList|" is kept, so this record's
					// payload may itself contain '|' characters.
					gs.userSessionList=l.Replace("userSessionList|", string.Empty);
					continue;
				}

				if (parts[0] == "chatPingList")
				{
					if (parts.Length < 2)
					{
						this.chatPingList=string.Empty;
					}else{
						this.chatPingList=parts[1];
					}
					continue;
				}

				// Ordinary chat records need exactly four fields: an ignored first field, message
				// id, user name and text. Text that itself contains '|' produces more fields and
				// is skipped.
				if (parts.Length != 4)
				{
					continue;
				}


				string id=parts[1];
				string u=parts[2];
				string m=parts[3];

				// %1 and %2 in the format are filled from the first and second object arguments:
				// the user name in blue, then the message text.
				ctgChatMessage chatMsg=new ctgChatMessage("%1: %2", Color.white, u, ctgUIHelper.colorBlue, m, Color.white);
				// A record with an empty user name is a system activity line. It is drawn grey,
				// text only, and goes to the Activity channel instead of Global.
				if (u == string.Empty)
				{
					chatMsg=new ctgChatMessage("%2", Color.grey, u, ctgUIHelper.colorBlue, m, Color.grey);
				}
				chatMsg.chatMsgID=id;

				if (u == string.Empty)
				{
					AddMessage(ChannelType.Activity, chatMsg);
				}else{
					try
					{
						// A broadcast from one of a fixed set of privileged names has its chat
						// text blanked and display time zeroed, and is stored once in the game
						// service's pending broadcast fields, keyed by message id so a repeated
						// poll of the same record does not re-trigger it.
						if (m.StartsWith("/broadcast "))
						{
							string nn=NameWithoutStuff(u);

							// Names are compared after NameWithoutStuff, so a bracketed tag before
							// the name does not change the match.
							if ((nn.ToLower() == "dev_one") || (nn.ToLower() == "mod_one") || (nn.ToLower() == "mod_two") )
							{
								chatMsg.message=string.Empty;
								chatMsg.displayMessageTimeLeft=0;

								if (channelList != null)
								{
									ctgChatChannel channel=channelList[(int)ChannelType.Global];
									
									// MessageExists is asked before AddMessage below, so a
									// broadcast already held in the Global channel is not queued
									// again.
									if (channel.MessageExists(chatMsg) == false)
									{
										if (gs.broadcastPendingMsgID != id)
										{
											gs.broadcastPendingMsgID=id;
											gs.broadcastPendingUsername=ctgGlobalVariables.UpperCaseFirstLetter(nn);
											gs.broadcastPendingMessage=m.Replace("/broadcast ", string.Empty);
										}
									}
								}
							}
						}
					}catch{}

					// Every non-empty-user record is added to Global, including broadcasts whose
					// text was just blanked.
					AddMessage(ChannelType.Global, chatMsg);
				}
			}
		}else{
			if (chatPollTimeLeft == 0)
			{
				chatPollTimeLeft=chatPollTime;
				
				gs.RequestChatList();
			}
		}
	}

	public void AddMessage(ChannelType channelType, string s)
	{
		AddMessage(channelType, new ctgChatMessage(s));
	}

	/// <summary>
	/// Shown only to a SYSOP; inside the Unity editor the text goes to the console as an error
	/// instead of the chat.
	/// </summary>
	public void AddErrorMessage(string s)
	{
		if (this.gs.isSYSOP == false)
		{
			return;
		}

		if (ctgGlobalVariables.IsUnityEditor())
		{
			Debug.LogError(s);
			return;
		}

		AddMessage(ChannelType.Global, new ctgChatMessage(s, Color.red));
	}

	/// <summary>
	/// Same gating as AddErrorMessage, except editor output goes through the server logger and
	/// in-game text is purple.
	/// </summary>
	public void AddLogMessage(string s)
	{
		if (this.gs.isSYSOP == false)
		{
			return;
		}

		if (ctgGlobalVariables.IsUnityEditor())
		{
			ctgServer.Logger.Log(this.GetType().ToString(), s);
			return;
		}
		
		AddMessage(ChannelType.Global, new ctgChatMessage(s, ctgUIHelper.colorPurple));
	}

	/// <summary>
	/// Files a message into a channel. For white messages it fills in missing colours for the two
	/// named objects from the tag of the scene object found by that ID. A name that is not found
	/// keeps the null colour.
	/// </summary>
	public void AddMessage(ChannelType channelType, ctgChatMessage msg)
	{
		// Before Initialize has finished, each call builds a fresh set of empty channels, so
		// messages added earlier in that window are replaced.
		if (initialized == false)
		{
			InitMessages();
		}

		ctgChatChannel channel=channelList[(int)channelType];

		if (msg.messageColor == Color.white)
		{
			if (msg.objectName1 != string.Empty && msg.objectColor1 == ctgChatMessage.NullColor())
			{
				GameObject obj=ctgInterface.FindByObjectID(msg.objectName1);
				if (obj != null)
				{
					msg.objectColor1=UIHelper.TagColor(obj.tag);
				}
			}

			if (msg.objectName2 != string.Empty && msg.objectColor2 == ctgChatMessage.NullColor())
			{
				GameObject obj=ctgInterface.FindByObjectID(msg.objectName2);
				if (obj != null)
				{
					msg.objectColor2=UIHelper.TagColor(obj.tag);
				}
			}
		}

		// One specific account name is shown with a leading asterisk and capitalised wherever it
		// is the first object of a message.
		if (msg.objectName1.ToLower() == "dev_one")
		{
			msg.objectName1="*Dev_one";
		}

		channel.AddMessage(msg);
	}

	/// <summary>
	/// Looks up this component on the scene controller's GameObject; returns null when that object
	/// is absent, and GetComponent's null when the component is missing.
	/// </summary>
	public static ctgChat GetSceneChat()
	{
		GameObject ctg=ctgSceneController.GetSceneControllerGameObject();
		if (ctg == null)
		{
			return null;
		}
		ctgChat uh=ctg.GetComponent<ctgChat>();
		return uh;
	}

	/// <summary>
	/// Caches every scene service this class talks to, creates the channels and their colours, then
	/// replays slash commands from the process command line. initialized is set last, so AddMessage
	/// calls made by those commands still see it as false.
	/// </summary>
	public void Initialize()
	{
		messageField=null;

		this.sceneController=ctgSceneController.GetSceneController();

		this.isMobile=ctgGlobalVariables.IsMobileDevice();

		if (isMobile == true)
		{
			defaultText="tap here to chat";
		}

		hasKeyboard=ctgGlobalVariables.HasKeyboard();

		this.ctgUIHelper=UIHelper.GetSceneUIHelper();
		this.uiBuilder=ctgUIBuilder.GetSceneUIBuilder();
		this.ctgNet=ctgNetworkController.GetSceneNetworkController();
		this.ctgNetProp=ctgNetworkProperties.GetSceneNetworkProperties();
		this.ctgAudio=ctgAudioController.GetSceneAudioController();
		this.ctgGlobal=ctgGlobalVariables.GetSceneGlobalVariables();
		this.actionController=ctgAction.GetSceneActionController();
		this.gs=ctgGameService.GetSceneGameService();
		this.options=ctgOptions.GetSceneOptions();
		this.joystick=ctgJoystick.GetSceneJoyStick();
		this.shipConsole=ShipConsole.GetSceneShipConsole();
		this.clientController=ctgClientController.GetSceneClientController();

		// xScale and yScale scale every pixel constant in the IMGUI layout; OnGUI refreshes them
		// each frame.
		this.ctgUIHelper.GetScale(out this.xScale, out this.yScale);

		this.chatListScrollBar=new ctgScrollBar(true);

		this.defaultText=this.ctgUIHelper.LanguageFilter(defaultText);
		
		for (int i=0; i <CHANNEL_COUNT ; i++)
		{
			this.channelList[i]=new ctgChatChannel((ChannelType)i);
			this.channelColors[i]=Color.white;
		}

		channelColors[(int)ChannelType.Activity]=this.ctgUIHelper.colorYellow;
		channelColors[(int)ChannelType.Local]=this.ctgUIHelper.colorRed;
		channelColors[(int)ChannelType.Ship]=this.ctgUIHelper.colorGreen;

		// Recreates the channels the loop above just made, leaving the colours as set.
		InitMessages();

		CheckCommandLine();

		initialized=true;
	}

	/// <summary>
	/// Used on a room change: clears Local and Ship, which depend on the current room, keeps
	/// Global, Activity and the others, and re-fetches the ship console.
	/// </summary>
	public void ReInit(bool checkCommandLine)
	{
		Clear(ChannelType.Local);
		Clear(ChannelType.Ship);
		
		this.shipConsole=ShipConsole.GetSceneShipConsole();
		if (checkCommandLine == true)
		{
			CheckCommandLine();
		}
	}

	/// <summary>
	/// Every argument after index 0, the executable path, is offered to ParseMessage, so "/..."
	/// arguments run as chat commands at startup. Web player builds skip this.
	/// </summary>
	void CheckCommandLine()
	{
		if (ctgGlobalVariables.IsWebPlayer())
		{
			return;
		}

		string[] args=System.Environment.GetCommandLineArgs();

		if (args == null)
		{
			return;
		}

		int count=args.Length;

		for (int i=1; i < count; i++)
		{
			ParseMessage(args[i]);
		}
	}

	void InitMessages()
	{
		for (int i=0; i < CHANNEL_COUNT ; i++)
		{
			channelList[i]=new ctgChatChannel((ChannelType)i);
		}
	}
	
	/// <summary>
	/// Clears all channels in place and drops any pending keyboard request; null channels and a
	/// null list are tolerated.
	/// </summary>
	public void ClearMessages()
	{
		this.chatKeyboardRequested=false;

		if (this.channelList == null)
		{
			return;
		}

		for (int i=0; i < CHANNEL_COUNT ; i++)
		{
			ctgChatChannel channel=this.channelList[i];

			if (channel == null)
			{
				continue;
			}

			channel.Clear();
		}
	}

	/// <summary>
	/// Builder UI path. It builds HTML strings for the channel buttons, labels and message list and
	/// pushes each to its element only when ctgGlobal.NeedsUpdate reports the value for that id has
	/// changed, which avoids rewriting the DOM every frame.
	/// </summary>
	void DisplayWithBuilder()
	{
		bool inRoom=ctgNet.InRoom();

		string id=string.Empty;
		string value=string.Empty;

		// Outside a room the channel bar shows the server ping list, but only while Global is
		// selected.
		if (inRoom == false)
		{
			if (this.currentChannel == ChannelType.Global)
			{
				id="chatChannels";
				value=ctgUIHelper.LanguageFilter(this.chatPingList);

				if (ctgGlobal.NeedsUpdate(id, value) == true)
				{
					uiBuilder.SetElement(uiBuilder.chatChannels, value);
				}
			}
			
		}else{
			string s=string.Empty;
			int channelIndex=0;

			for (int i=0; i < channelList.Length ; i++)
			{
				ChannelType type=(ChannelType)i;

				// Fleet and Team never get a button in this bar.
				if (type == ChannelType.Fleet)
				{
					continue;
				}

				if (type == ChannelType.Team)
				{
					continue;
				}

				if (type == ChannelType.Local && !inRoom)
				{
					continue;
				}

				if (type == ChannelType.Ship && !inRoom)
				{
					continue;
				}

				// Display names differ from the enum names: Local is shown as Region and Global as
				// Galaxy, before translation.
				string t=type.ToString().Replace("Local","Region").Replace("Global","Galaxy").Replace("Lob","Log");
				t=ctgUIHelper.LanguageFilter(t);

				int ur=this.channelList[i].unReadMessages;
				
				if (ur > 0)
				{
					t=t + ": " + ur.ToString();
				}

				// Each button gets a shared class plus a per-channel class; the selected one also
				// gets a "Selected" suffix appended to the last class name.
				string c="chatChannelButton chatChannelButton" + type.ToString();

				if ((int)this.currentChannel == i)
				{
					c=c + "Selected";
				}

				// The value attribute carries "chatchannel_" plus the channel index, e.g.
				// "chatchannel_4" for Local.
				s=s + "<div class=\"" + c +"\" value=\"chatchannel_" + i.ToString() +"\" onmousedown=\"ctgUIBuilder.UIHandler\"";
				s=s + ">";
				s=s + t;
				s=s + "</div>";
				
				channelIndex++;

			}

			id="chatChannels";
			value=s;

			if (ctgGlobal.NeedsUpdate(id, value) == true)
			{
				uiBuilder.SetElement(uiBuilder.chatChannels, value);
			}

			id="chatSend";
			value=ctgUIHelper.LanguageFilter("Send");

			if (ctgGlobal.NeedsUpdate(id, value) == true)
			{
				uiBuilder.SetElement(uiBuilder.chatSend, value);
			}
			
			id="chatQuickChat";
			value=ctgUIHelper.LanguageFilter("Macros");
			
			if (ctgGlobal.NeedsUpdate(id, value) == true)
			{
				uiBuilder.SetElement(uiBuilder.chatQuickChat, value);
			}
			
			id="chatPushToTalk";
			value=ctgUIHelper.LanguageFilter("PushToTalk");
			
			if (ctgGlobal.NeedsUpdate(id, value) == true)
			{
				uiBuilder.SetElement(uiBuilder.chatPushToTalk, value);
			}
		}

		int chatRowsDisplayed=0;
		List<ctgChatMessage> messageList=this.channelList[(int)this.currentChannel].GetMessages(true);
		value=string.Empty;
		
		foreach (ctgChatMessage m in messageList)
		{
			if (m.WillDisplay() == false)
			{
				continue;
			}

			// Each displayable message becomes one span coloured white at the message's own alpha,
			// followed by a line break.
			value=value + "<span style=\"color:" + UIHelper.ColorToHex(Color.white, m.AlphaFloat()) + ";\">" + m.ToHTML() +"</span><br />";
			chatRowsDisplayed++;
		}

		this.lastTotalRowsDisplayed=chatRowsDisplayed;

		// Users who are neither logged in nor guests see an empty message list.
		if (gs.IsLoggedIn() == false && gs.isGuest == false)
		{
			value=string.Empty;
		}

		value=value.TrimEnd(new char[0]);

		id="chatScroller";

		if (ctgGlobal.NeedsUpdate(id, value) == true)
		{
			uiBuilder.SetElement(uiBuilder.chatScroller, value);
			// The scroller is refreshed only when the HTML changed, so a chat with no new or
			// fading messages keeps its scroll position.
			uiBuilder.UpdateChatScroller(false);
		}
	}

	/// <summary>
	/// Focuses the builder text box when Return is pressed. It does nothing while a text box
	/// already has focus, while the chat box holds text, or while an overlay is up, and it skips
	/// the one Return that follows a send.
	/// </summary>
	void CheckEnter()
	{
		if (uiBuilder.chatText == null)
		{
			return;
		}

		if (this.uiBuilder.TextBoxFocused())
		{
			return;
		}

		if (string.IsNullOrEmpty(this.uiBuilder.chatText.value) == false)
		{
			return;
		}

		if (this.ctgUIHelper.Overlay() == true)
		{
			return;
		}

		if (this.uiBuilder.GetKeyDown(KeyCode.Return) == true)
		{
			if (this.pendingmunge > 0)
			{
				this.pendingmunge=0;
				return;
			}
			
			uiBuilder.chatText.Focus();
		}
	}
	
	/// <summary>
	/// Takes a raw enum index; later drawing uses it to index channelList, so callers must pass 0
	/// to CHANNEL_COUNT - 1.
	/// </summary>
	public void SetCurrentChannel(int i)
	{
		this.currentChannel=(ChannelType)i;
		PlayButtonPress();
	}

	/// <summary>
	/// Order matters: initialise, bail if the ship console hides all chat, show the popup
	/// exclusively when requested, rebuild styles, then either take the builder path in a room or
	/// lay out the IMGUI chat box.
	/// </summary>
	void OnGUI()
	{
		if (initialized == false)
		{
			Initialize();
		}

		if (this.shipConsole != null)
		{
			if (this.shipConsole.HideAllChat() == true)
			{
				return;
			}
		}	

		float mx=Input.mousePosition.x;
		float my=Input.mousePosition.y;
		// IMGUI uses a top-left origin while Input uses bottom-left, so y is flipped before the
		// scroll bar hit test.
		Vector2 mousePos=new Vector2(mx, Screen.height - my);

		if (displayPopup == true)
		{
			DisplayPopup();
			return;
		}

		SetupFields();

		bool inRoom=ctgNet.InRoom();

		bool hideIt=false;

		if (this.shipConsole != null)
		{
			hideIt=this.shipConsole.HideUI();
		}

		if (inRoom)
		{
			if (this.shipConsole.HideViewScreenChat())
			{
				hideIt=true;
			}

			if (this.ctgUIHelper.useBuilder == true)
			{
				if (hideIt == true)
				{
					ctgUIBuilder.SetDisplay(this.uiBuilder.chatContainer, "none");
				}else{
					ctgUIBuilder.SetDisplay(this.uiBuilder.chatContainer, "block");
				}

				DisplayWithBuilder();
				return;
			}
		}



		this.ctgUIHelper.GetScale(out xScale, out yScale);
		// cutOff is the height reserved for the chat area, e.g. BottomHeight 300 at yScale 1 gives
		// 300 - 20 - 44 = 236.
		float cutOff=this.ctgUIHelper.BottomHeight() - 20*yScale - 44 * yScale;
		// The chat width is used as both width and height of the outer box, e.g. 860 pixels each
		// at xScale 1.
		float maxHeight=this.chatWidth*this.xScale;

		boxSpacer=10 * yScale;
		bool vup=ctgGlobal.isOuya;
		float voiceOuyaFudge=70 * yScale;

		float outterHeight=maxHeight;
		float outterWidth=maxHeight;

		Color cc=this.ctgUIHelper.colorBlue;
		cc.a=0.4f;
		GUI.color=cc;

		float ourXPos=20 * this.xScale;

		if (center == true)
		{
			// Centred mode places the box in the middle of the screen horizontally.
			ourXPos=Screen.width / 2 - outterWidth / 2;
		}

		if (hideIt == false)
		{
			int rowsDisplayed=MessagesToDisplay();

			float ourYPos=(float)Screen.height - cutOff;
	
			if (inRoom)
			{
				// Inside a room the box is pushed down by chatYOffset scaled pixels.
				ourYPos=ourYPos + this.chatYOffset * this.yScale;
			}

			Rect containerRect=new Rect(ourXPos, ourYPos - ctgUIHelper.masterMarginBottom, outterWidth, outterHeight);
			GUI.DrawTexture(containerRect, ctgUIHelper.roundedRectBlackOn);

			this.lastChatRect=containerRect;

			GUI.color=Color.white;

			DrawHeader(containerRect, inRoom);
		}else{
			this.recordButtonPressed=false;
		}
		GUI.color=Color.white;

		// Inner text area inset by boxSpacer on the left, top and right of the outer box, with the
		// cutOff height.
		Rect texRect=new Rect(ourXPos + boxSpacer, (float)Screen.height - cutOff + chatYOffset*yScale + boxSpacer - ctgUIHelper.masterMarginBottom, outterWidth - boxSpacer*2, cutOff);

		bool centerOnScreen=false;

		GUILayout.BeginArea(texRect);
		DrawChat(texRect, this.ctgUIHelper.chatStyle, centerOnScreen);
		GUILayout.EndArea();
		
		if (Input.GetMouseButton(0))
		{
			this.chatListScrollBar.CheckMouse(mousePos);
		}

		GUI.color=Color.white;

		Rect barRect=new Rect(texRect);
		
		float sbw=40 * xScale;
		float sbh=0 * yScale;

		// The scroll bar occupies the right 40 scaled pixels of the text area, and its height is
		// set by the last DrawChatText call.
		this.chatListScrollBar.scrollRect=new Rect(barRect.xMax - sbw, barRect.y + sbh, sbw, this.chatScrollHeight);
		
		this.chatListScrollBar.scrollRectFudge=new Rect(this.chatListScrollBar.scrollRect);
		// The hit area is 20 scaled pixels wider than the drawn bar to make it easier to grab.
		this.chatListScrollBar.scrollRectFudge.width=this.chatListScrollBar.scrollRectFudge.width + 20 * xScale;
		
		int rowsOnScreen=4;
		// totalDisplayed comes from DrawChatText earlier in this OnGUI call; with 4 visible rows
		// the bar appears once 4 or more messages show, e.g. 3 gives 4 > 4 false, 4 gives 5 > 4
		// true.
		if ((totalDisplayed + 1) > rowsOnScreen)
		{
			this.chatListScrollBar.DrawScrollBar(rowsOnScreen, this.totalRowsUsedForReal, 40, xScale, yScale);
		}
	}

	/// <summary>
	/// Draws one button per channel except Fleet and Team in a bar 64 scaled pixels above the chat
	/// box, with unread counts appended and the selected channel highlighted. Clicking a button
	/// switches the channel.
	/// </summary>
	void DrawHeader(Rect texRect, bool inRoom)
	{
		bool drawHeader=false;
		if (this.ctgGlobal.Get("consoleName").ToLower() == "captain")
		{
			drawHeader=true;
		}

		Rect headerRect=new Rect(texRect);
		headerRect.y=headerRect.y - 64 * yScale;

		GUILayout.BeginArea(headerRect);
		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();

		for (int i=0; i < this.channelList.Length ; i++)
		{
			ChannelType type=(ChannelType)i;

			if (type == ChannelType.Fleet)
			{
				continue;
			}

			if (type == ChannelType.Team)
			{
				continue;
			}

			if (i > 0)
			{
				GUILayout.Space(8 * xScale);
			}

			bool r=false;

			GUI.color=Color.white;
			Color tc=this.channelColors[i];
			
			GUIStyle style=ctgUIHelper.superSmallButtonOffWide;
			
			string channelName=type.ToString().Replace("Local","Region").Replace("Global","Galaxy");
			string cn=this.ctgUIHelper.LanguageFilter(channelName);
			
			// Outside a room Local and Ship are drawn faded and their click result is ignored, so
			// they cannot be selected.
			if (type == ChannelType.Local || type == ChannelType.Ship)
			{
				if (inRoom == false)
				{
					GUI.color=new Color(1, 1, 1, 0.3f);

					this.ctgUIHelper.Button(cn, style, tc, true, headerRect);
					continue;
				}
			}

			if (this.currentChannel == (ChannelType)i)
			{
				r=true;
				style=ctgUIHelper.superSmallButtonOnWide;
			}
			
			int ur=channelList[i].unReadMessages;
			if (ur > 0)
			{
				cn=cn + ": " + ur.ToString();
			}
			
			r=this.ctgUIHelper.Button(cn, style, tc, true, headerRect);
			
			if (r)
			{
				this.currentChannel=type;
				PlayButtonPress();
			}
		}

		GUILayout.FlexibleSpace();

		GUI.color=Color.white;

		GUI.color=Color.white;
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}

	/// <summary>
	/// Rebuilds the cached GUIStyles only when one is missing or yScale changed since the last
	/// build; lastyScale starts at 0 and messageField is null on first use, so the first call
	/// always builds.
	/// </summary>
	void SetupFields()
	{
		bool tightFit=UIHelper.TightFit();

		bool needsBuild=false;

		if (this.messageField == null)
		{
			needsBuild=true;
		}

		if (this.messageToggle == null)
		{
			needsBuild=true;
		}

		if (this.lastyScale != this.yScale)
		{
			needsBuild=true;
		}

		if (needsBuild == false)
		{
			return;
		}
	
		this.lastyScale=this.yScale;

		this.messageBox=new GUIStyle(ctgUIHelper.smallTextField);
		this.messagePrompt=new GUIStyle(ctgUIHelper.smallText);
		this.messagePrompt.stretchWidth=false;

		this.playerNameText=new GUIStyle(ctgUIHelper.chatText);
		this.playerNameText.wordWrap=false;
		this.playerNameText.stretchWidth=false;
		this.playerText=new GUIStyle(this.playerNameText);
		this.playerText.wordWrap=true;

		// Fixed 408 x 50 scaled field with small-text font settings; the rectangle DrawChat
		// records for tap detection depends on this size.
		this.messageField=new GUIStyle("Textfield");
		this.messageField.fixedWidth=408 * this.xScale;
		this.messageField.fixedHeight=50 * this.yScale;
		this.messageField.stretchWidth=false;
		this.messageField.font=ctgUIHelper.smallText.font;
		this.messageField.fontSize=ctgUIHelper.smallText.fontSize;
		this.messageField.fontStyle=ctgUIHelper.smallText.fontStyle;
		this.messageField.margin.left=0;
		this.messageField.margin.right=0;
		this.messageField.margin.top=(int)(16 * this.yScale);
		this.messageField.margin.bottom=0;
		this.messageField.padding.left=5;
		this.messageField.padding.right=5;
		this.messageField.padding.top=4;
		this.messageField.padding.bottom=0;
		
		this.messageToggle=new GUIStyle(ctgUIHelper.superSmallText);
		this.messageToggle.font=ctgUIHelper.fontBold;
		this.messageToggle.normal.textColor=new Color(0.6f, 0.6f, 0.6f ,1.0f);
		this.messageToggle.normal.background=ctgUIHelper.transTex;
		this.messageToggle.hover.textColor=Color.white;
		this.messageToggle.hover.background=ctgUIHelper.transTex;
		this.messageToggle.margin.left=0;
		this.messageToggle.margin.right=0;
		this.messageToggle.margin.top=0;
		this.messageToggle.margin.bottom=0;

		this.messageToggle.fixedWidth=120 * this.xScale;

		// Copy of messageToggle that differs only in right alignment.
		this.messageToggleRight=new GUIStyle(this.messageToggle);
		this.messageToggleRight.alignment=TextAnchor.MiddleRight;
	}

	/// <summary>
	/// Moves IMGUI keyboard focus onto the invisible zero-size "chatDummy" label drawn in DrawChat,
	/// and also unfocuses the builder text box.
	/// </summary>
	void UnFocus()
	{		
		Defocus();
		GUI.FocusControl("chatDummy");		
	}
	
	/// <summary>
	/// Builder send handler: takes the builder field text, clears the field, sends it through
	/// SendMsg, and arms pendingmunge so the same Enter does not refocus the box through
	/// CheckEnter.
	/// </summary>
	public void HandleChatSend()
	{
		if (this.uiBuilder.chatText == null)
		{
			return;
		}
		
		string value=this.uiBuilder.chatText.value;
		this.uiBuilder.chatText.value=string.Empty;
		messageToSend=value;
		
		SendMsg();
		
		this.pendingmunge=2;
		
		Defocus();
	}

	public void Defocus()
	{
		if (this.uiBuilder.chatText == null)
		{
			return;
		}

		this.uiBuilder.chatText.Unfocus();
	}

	/// <summary>
	/// Opens the voice-comm panel: the click sound plays only if quick chat was not already
	/// showing, then the options screens are hidden and the voice list scrolled to the top.
	/// </summary>
	public void HandleVoiceComm()
	{
		if (this.options.drawQuickChat == false)
		{
			PlayButtonPress();
		}

		this.options.currentInterface=this.shipConsole.GetTargetInterface();
		this.options.HideAll();
		this.options.voiceCommListScrollBar.JumpTo(0);
		this.options.drawVoiceComm=true;
	}
	
	/// <summary>
	/// Quick chat is not offered on the Global channel. Otherwise it closes the chat popup and
	/// opens the macro list for the ship console's current target interface.
	/// </summary>
	public void HandleQuickChat()
	{
		if (this.currentChannel == ChannelType.Global)
		{
			return;
		}

		if (this.options.drawQuickChat == false)
		{
			PlayButtonPress();
		}
		
		this.displayPopup=false;
		this.options.currentInterface=this.shipConsole.GetTargetInterface();
		this.options.BuildQuickChatLists();
		this.options.HideAll();
		this.options.drawQuickChat=true;
	}

	/// <summary>
	/// Full-screen popup with Macros, Region, Ship, Record and Cancel rows. Each button also fires
	/// when the joystick A button is pressed while the selection index points at that button's
	/// name, and B closes the popup at any time.
	/// </summary>
	void DisplayPopup()
	{

		// Users who are neither logged in nor guests cannot use the popup; it closes itself.
		if (gs.isGuest == false && gs.IsLoggedIn() == false)
		{
			displayPopup=false;
			return;
		}
		
		bool inRoom=this.ctgNet.InRoom();

		Color fadedColor=Color.white;
		fadedColor.a=0.4f;

		bool yButtonPressed=false;

		ctgUIHelper.BlackOut(0.5f);

		float boxW=940 * xScale;
		float boxH=940 * yScale;
		Texture2D subButtonTex=ctgUIHelper.roundRectGrid;
		Color textColor=ctgUIHelper.colorBlue;
		GUIStyle statusStyle=ctgUIHelper.normalTextCentered;
		GUIStyle hintStyle=ctgUIHelper.normalTextCentered;

		Color borderColor=ctgUIHelper.colorBlue;
		
		borderColor.a=0.8f;

		Rect boxRect=new Rect(Screen.width / 2 - boxW / 2, Screen.height / 2 - boxH / 2, boxW, boxH);
		
		GUI.color=borderColor;
		GUI.DrawTexture(boxRect, subButtonTex, ScaleMode.StretchToFill);
		GUI.color=Color.white;
		
		GUILayout.BeginArea(boxRect);

		GUILayout.Space(40 * yScale);

		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();

		ctgUIHelper.GUILayoutLabel("Chat", ctgUIHelper.largeHeading);
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();

		float buttonLeftOffset=80 * xScale;
		
		GUILayout.Space(40 * yScale);

		if (this.currentChannel == ChannelType.Global)
		{
			GUI.color=fadedColor;
		}

		GUILayout.BeginHorizontal();
		GUILayout.Space(buttonLeftOffset);
		GUILayout.BeginVertical();
		ctgUIHelper.GUILayoutLabel("Macros", ctgUIHelper.normalText);
		GUILayout.Space(5 * yScale);
		ctgUIHelper.GUILayoutLabel("<color=#666666>Send messages without typing!</color>", ctgUIHelper.smallText);
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		
		yButtonPressed=false;
		if (this.chatPopupList[chatPopupListIndex] == "btnChatPopupQuickChat")
		{
			if (joystick.AButtonPressed())
			{
				yButtonPressed=true;
			}
		}
		GUI.SetNextControlName("btnChatPopupQuickChat");

		if (ctgUIHelper.BlueSmallButtonOff("Macros") || yButtonPressed)
		{
			HandleQuickChat();
		}

		GUILayout.EndVertical();
		GUILayout.Space(buttonLeftOffset);
		GUILayout.EndHorizontal();
		GUI.color=Color.white;

		GUILayout.Space(60 * yScale);

		GUILayout.BeginHorizontal();
		GUILayout.Space(buttonLeftOffset);
		GUILayout.BeginVertical();
		ctgUIHelper.GUILayoutLabel("Text message everyone", ctgUIHelper.normalText);
		GUILayout.Space(5 * yScale);
		ctgUIHelper.GUILayoutLabel("<color=#666666>All players.</color>", ctgUIHelper.smallText);
		GUI.color=Color.white;
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		
		yButtonPressed=false;
		if (this.chatPopupList[this.chatPopupListIndex] == "btnChatPopupEveryone")
		{
			if (joystick.AButtonPressed())
			{
				yButtonPressed=true;
			}
		}
		GUI.SetNextControlName("btnChatPopupEveryone");
		// Region sets chatKeyboardRequested so the next HandleEvents opens text entry on the Local
		// channel.
		if (ctgUIHelper.BlueSmallButtonOff("Region") || yButtonPressed)
		{
			PlayButtonPress();
			this.displayPopup=false;
			shipChat=false;
			chatKeyboardRequested=true;
			currentChannel=ChannelType.Local;			
		}

		GUILayout.EndVertical();
		GUILayout.Space(buttonLeftOffset);
		GUILayout.EndHorizontal();

		GUILayout.Space(60 * yScale);
		GUI.color=Color.white;

		if (this.currentChannel == ChannelType.Global)
		{
			GUI.color=fadedColor;
		}

		GUILayout.BeginHorizontal();
		GUILayout.Space(buttonLeftOffset);
		GUILayout.BeginVertical();
		ctgUIHelper.GUILayoutLabel("Text message your ship", ctgUIHelper.normalText);
		GUILayout.Space(5 * yScale);
		ctgUIHelper.GUILayoutLabel("<color=#666666>Only the people on your crew</color>", ctgUIHelper.smallText);
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		
		yButtonPressed=false;
		if (this.chatPopupList[this.chatPopupListIndex] == "btnChatPopupYourShip")
		{
			if (joystick.AButtonPressed())
			{
				yButtonPressed=true;
			}
		}
		GUI.SetNextControlName("btnChatPopupYourShip");

		if (this.ctgUIHelper.GreenSmallButtonOff("Ship", false) || yButtonPressed)
		{
			PlayButtonPress();
			shipChat=true;
			
			chatKeyboardRequested=true;
			displayPopup=false;
			currentChannel=ChannelType.Ship;
		}

		GUILayout.EndVertical();
		GUILayout.Space(buttonLeftOffset);
		GUI.color=Color.white;

		if (this.currentChannel == ChannelType.Global)
		{
			GUI.color=fadedColor;
		}

		GUILayout.EndHorizontal();
		
		GUILayout.Space(60 * yScale);

		GUILayout.BeginHorizontal();
		GUILayout.Space(buttonLeftOffset);
		
		GUILayout.BeginVertical();

		GUILayout.EndVertical();

		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		
		yButtonPressed=false;
		bool yDown=false;
		
		// Record also accepts the A button held down, not just pressed, so holding A keeps
		// recordButtonPressed true across frames.
		yDown=joystick.AButtonDown();
		
		if (this.chatPopupList[this.chatPopupListIndex] == "btnChatPopupRecord")
		{
			if (joystick.AButtonPressed() || yDown)
			{
				yButtonPressed=true;
			}
		}
		GUI.SetNextControlName("btnChatPopupRecord");

		// Record acts like a hold: while held in a room recordButtonPressed stays true, with the
		// click sound only on the first frame, and on the first frame it is released the popup
		// closes.
		if (this.ctgUIHelper.RedSmallButtonOff("Record", false) || yButtonPressed)
		{
			if (inRoom)
			{
				if (this.recordButtonPressed == false)
				{
					PlayButtonPress();
				}

				this.recordButtonPressed=true;
			}
		}else{
			if (this.recordButtonPressed)
			{
				displayPopup=false;
			}

			this.recordButtonPressed=false;
		}

		GUILayout.EndVertical();
		GUILayout.Space(buttonLeftOffset);

		GUILayout.EndHorizontal();
		GUI.color=Color.white;
		
		GUILayout.Space(40 * yScale);
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();
		
		yButtonPressed=false;

		if (this.chatPopupList[this.chatPopupListIndex] == "btnChatPopupClose")
		{
			if (joystick.AButtonPressed())
			{
				yButtonPressed=true;
			}
		}
		GUI.SetNextControlName("btnChatPopupClose");
		if (ctgUIHelper.RedMediumButton("Cancel", boxRect) || yButtonPressed || joystick.BButtonPressed())
		{
			PlayButtonPress();
			displayPopup=false;
		}

		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		
		GUILayout.Space(40 * yScale);

		GUILayout.EndArea();

		// Runs after all buttons so the selection moves only after this frame's presses were
		// handled.
		this.chatPopupListIndex=ctgUIHelper.HandleJoystick(this.chatPopupListIndex, chatPopupList);
	}

	void PlayButtonPress()
	{
		this.ctgGlobal.PlayButtonPress();
	}

	/// <summary>
	/// Lays out the message list and, for logged-in users or guests, the entry row with Send,
	/// Macros and PushToTalk. When ctgGlobal.isOuya is set it shows hint text instead of the entry
	/// row.
	/// </summary>
	void DrawChat(Rect containerRect,  GUIStyle chatStyle, bool centerOnScreen)
	{
		bool inRoom=ctgNet.InRoom();

		GUI.color=Color.white;

		// Zero-size named label that UnFocus moves keyboard focus to.
		GUI.SetNextControlName("chatDummy");
		GUI.Label(new Rect(0,0,0,0), string.Empty);

		// Runs before any controls so justHitEnter and the placeholder state are current when the
		// field and Send button read them.
		HandleEvents();
		
		GUILayout.BeginVertical();

		DrawChatText(containerRect);
		
		if (shipConsole.HideUI())
		{
			GUILayout.Space(200 * yScale);
		}

		if (ctgGlobal.isOuya)
		{
			if (inRoom == false)
			{
				if (this.gs.isGuest == true || this.gs.IsLoggedIn() == true)
				{
					Color opc=ctgUIHelper.colorBlue;

					opc.a=0.7f;
					
					GUI.color=opc;
					GUI.color=Color.white;
					
					GUILayout.BeginVertical();
					GUILayout.Space(20 * yScale);
					GUILayout.BeginHorizontal();
					GUILayout.Space(120 * yScale);
					ctgUIHelper.GUILayoutLabel("Press DPad down for chat.", ctgUIHelper.normalText);
					GUILayout.EndHorizontal();
					GUILayout.EndVertical();
				}else{
					GUI.color=Color.grey;
					ctgUIHelper.GUILayoutLabel("Login as yourself or guest to chat.", ctgUIHelper.normalTextRegularCentered);
					GUI.color=Color.white;
				}
			}

			if (this.justHitEnter == true)
			{
				SendMsg();
			}
		}else{
			if (this.gs.isGuest == true || this.gs.IsLoggedIn() == true)
			{
				try
				{
					GUILayout.BeginHorizontal();
					
					GUILayout.Space(8 * xScale);

					GUI.SetNextControlName("txtChatText");

					if (hasSentMessage == false && messageToSend == string.Empty)
					{
						messageToSend=this.defaultText;
					}
					
					GUI.backgroundColor=ctgUIHelper.colorBlue;

					// On a real mobile device the field is drawn as a label and never edited here;
					// taps on it are caught through textFieldRect in HandleEvents.
					if (isMobile == true && ctgGlobalVariables.IsUnityEditor() == false)
					{					
						ctgUIHelper.GUILayoutLabel(messageToSend, messageField);
					}else{
						messageToSend=GUILayout.TextField(messageToSend, messageField);
					}

					// GetLastRect is only valid during Repaint. The rect is made screen-relative
					// by adding the container's origin so it matches CheckOnMouseDown.
					if (Event.current.type == EventType.Repaint)
					{
						Rect f=GUILayoutUtility.GetLastRect();
						f.x=f.x + containerRect.x;
						f.y=f.y + containerRect.y;
						
						this.textFieldRect=f;
					}
					
					GUI.backgroundColor=Color.white;
					
					if (this.justHitEnter == true)
					{
						// The first Enter or click clears the placeholder and focuses the field.
						// Send is then triggered by the same justHitEnter, but SendMsg returns
						// without sending because the text is empty.
						if (messageToSend == string.Empty || this.hasSentMessage == false)
						{
							if (messageToSend == this.defaultText)
							{
								messageToSend = string.Empty;
							}
							
							this.hasSentMessage = true;
	
							GUI.FocusControl("txtChatText");
						}
					}
					
					GUILayout.Space(4 * xScale);
					
					GUILayout.BeginVertical();
					GUILayout.Space(12 * yScale);
					GUILayout.BeginHorizontal();
					
					// Send fires on a click or on any Enter. An empty message is ignored inside
					// SendMsg.
					if (this.ctgUIHelper.RedSuperSmallButtonOff("Send", false, true, containerRect) || this.justHitEnter)
					{
						SendMsg();
					}
	
					GUILayout.Space(10 * xScale);

					// Macros is drawn faded and inert outside a room; inside one it opens the
					// quick chat list and closes voice comm.
					if (ctgNet.InRoom() == false)
					{
						GUI.color=new Color(1, 1, 1, 0.3f);
						
						this.ctgUIHelper.GreenButton("Macros", ctgUIHelper.superSmallButtonOffWide, true, containerRect);
						
						GUI.color=Color.white;
					}else{
						if (this.ctgUIHelper.GreenButton("Macros", ctgUIHelper.superSmallButtonOffWide, true, containerRect))
						{
							PlayButtonPress();
							options.currentInterface=shipConsole.GetTargetInterface();
							options.BuildQuickChatLists();
							
							options.HideAll();
							
							options.drawQuickChat=true;
							options.drawVoiceComm=false;
						}
					}
					GUILayout.Space(10 * xScale);

					if (clientController.IsConnected() == false)
					{
						GUI.color=new Color(1, 1, 1, 0.3f);
						
						this.ctgUIHelper.Button("PushToTalk", ctgUIHelper.superSmallButtonOffWide, ctgUIHelper.colorBlue, true, containerRect);
						
						GUI.color=Color.white;
					}else{
						// Repeat button: SetPushToTalk is called on every frame the button is held
						// while the voice client is connected.
						if (this.ctgUIHelper.BlueButtonRepeat("PushToTalk", ctgUIHelper.superSmallButtonOffWide, containerRect))
						{
							clientController.SetPushToTalk();
						}
					}
					
					GUILayout.EndHorizontal();
					GUILayout.EndVertical();
					
					GUILayout.FlexibleSpace();
					
					GUILayout.EndHorizontal();
				}catch{
					
				}
			}else{
				GUI.color=Color.grey;
				ctgUIHelper.GUILayoutLabel("Login as yourself or guest to chat.", ctgUIHelper.normalTextRegularCentered);
				GUI.color=Color.white;
			}
		}

		GUILayout.Space(6 * yScale);

		GUILayout.EndVertical();
		
	}

	/// <summary>
	/// Builds the whole visible channel as one rich-text label inside a scroll view and records the
	/// message and row counts the scroll bar uses. Scroll height is BottomHeight minus 158 scaled
	/// pixels.
	/// </summary>
	void DrawChatText(Rect containerRect)
	{
		this.chatScrollHeight=this.ctgUIHelper.BottomHeight() - 114 * yScale - 44 * yScale;

		float w=containerRect.width - (20 * xScale);

		chatListScrollBar.listScroll=GUILayout.BeginScrollView(chatListScrollBar.listScroll, GUIStyle.none, GUIStyle.none,  new GUILayoutOption[] {GUILayout.Width(w), GUILayout.Height(this.chatScrollHeight)});

		float q=8 * this.xScale;

		string chatText=string.Empty;

		int textSize=(int)(20 * yScale);

		string br="<size=" + textSize.ToString() + "> </size>";

		totalDisplayed=0;
		totalRowsUsedForReal=0;

		List<ctgChatMessage> messageList=this.channelList[(int)this.currentChannel].GetMessages(true);
		foreach (ctgChatMessage m in messageList)
		{
			if (m.WillDisplay() == false)
			{
				continue;
			}

			chatText=chatText + "<color=" + UIHelper.ColorToHex(Color.white, m.AlphaFloat()) + ">" + m.ToRichText() + "</color>\n";
			totalDisplayed++;
			totalRowsUsedForReal++;
			
			// Long messages are counted as two rows. For example three messages, one of 62
			// characters, give totalDisplayed 3 and totalRowsUsedForReal 4.
			if (m.ToPlainText().Length >= 50)
			{
				totalRowsUsedForReal++;
			}
		}

		this.lastTotalRowsDisplayed=totalDisplayed;

		// Same visibility rule as the builder path: no text for users who are neither logged in
		// nor guests.
		if (gs.IsLoggedIn() == false && gs.isGuest == false)
		{
			chatText=string.Empty;
		}

		chatText=chatText.TrimEnd(new char[0]);

		ctgUIHelper.GUILayoutLabel(chatText, ctgUIHelper.chatStyle);

		// Height of the text label as laid out this event, exposed publicly.
		this.lastChatTextHeight=GUILayoutUtility.GetLastRect().height;

		GUILayout.EndScrollView();
	}
	
	/// <summary>
	/// Turns this event's input into chat state. A click on the text field or a popup keyboard
	/// request opens entry, clearing the placeholder and, off mobile, setting justHitEnter. Return
	/// or KeypadEnter sets justHitEnter. Escape clears the typed text and drops focus.
	/// </summary>
	void HandleEvents()
	{
		Event e=Event.current;
		
		this.justHitEnter=false;

		if (ctgUIHelper.CheckOnMouseDown(this.textFieldRect, false) || chatKeyboardRequested)
		{
			if (this.isMobile == false)
			{
				this.justHitEnter=true;
			}
			this.displayMessageEntry=true;
			
			chatKeyboardRequested=false;

			
			if (messageToSend == defaultText)
			{
				messageToSend=string.Empty;
			}
		
			stopDamnIt=false;
		}

		if (e.type == EventType.KeyDown)
		{
			if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter)
			{
				this.justHitEnter=true;
				this.displayMessageEntry=true;
			}
		}

		if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape)
		{
			this.justHitEnter=false;
			this.messageToSend=string.Empty;
			displayMessageEntry=false;
			
			UnFocus();
		}	
	}

	/// <summary>
	/// Ignored before Initialize has run.
	/// </summary>
	public void Clear(ChannelType channel)
	{
		if (initialized == false)
		{
			return;
		}

		channelList[(int)channel].Clear();
	}

	/// <summary>
	/// Runs a slash command. A true result means the text was handled and must not be sent as chat;
	/// false lets SendMsg send it. Most commands require gs.isSYSOP, and a non-SYSOP command that
	/// matches no branch falls through to false, so it goes out as ordinary chat.
	/// </summary>
	public bool ParseMessage(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return false;
		}

		if (s.StartsWith("/") == false)
		{
			return false;
		}

		// Arguments are split on single spaces, so extra spaces produce empty entries that shift
		// argument positions.
		string[] parts=s.Split(new char[]{' '});

		if (parts.Length <= 0)
		{
			return false;
		}

		Vector3 location=Vector3.zero;
		Quaternion initialRotation=Quaternion.identity;

		GameObject localPlayer=GameObject.FindGameObjectWithTag("LocalPlayer");

		ctgInterface localPlayerInterface=null;

		if (localPlayer != null)
		{
			localPlayerInterface=localPlayer.GetComponent<ctgInterface>();
		}

		string teamName=this.ctgGlobal.Get("teamName");

		// Only the command word is lowercased; arguments keep their case.
		parts[0]=parts[0].ToLower();

		// Always consumed, even when the argument does not match, so the attempt is never sent as
		// chat. SYSOP can be granted this way only on the LAN and Room network systems.
		if (parts[0] == "/gm" && parts.Length == 2)
		{
			if (this.ctgNet.networkSystem == ctgNetworkController.NetworkSystem.LAN || this.ctgNet.networkSystem == ctgNetworkController.NetworkSystem.Room)
			{
				if (parts[1] == "GM_PASSWORD_PLACEHOLDER")
				{
					gs.isSYSOP=true;
					AddLogMessage("GM Mode Activated");
				}
			}

			return true;
		}

		if (parts[0] == "/zero" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				localPlayer.transform.position=Vector3.zero;
				localPlayer.transform.rotation=Quaternion.identity;
			}
			
			return true;
		}
		
		if (parts[0] == "/zerorot" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				localPlayer.transform.rotation=Quaternion.identity;
			}
			
			return true;
		}

		if (parts[0] == "/killai" && this.gs.isSYSOP == true)
		{
			GameObject[] host=GameObject.FindGameObjectsWithTag("AIEnemy");
			
			if (host != null && host.Length > 0)
			{
				foreach (GameObject h in host)
				{
					if (h == null)
					{
						continue;
					}

					ctgStats stats=h.GetComponent<ctgStats>();

					if (stats == null)
					{
						continue;
					}

					stats.healthCurrent=0;
				}
			}

			return true;
		}

		if (parts[0] == "/kill" && this.gs.isSYSOP == true)
		{
			if (localPlayerInterface != null)
			{
				GameObject target=localPlayerInterface.captainSelectedObject;
				if (target != null)
				{
					ctgStats stats=target.GetComponent<ctgStats>();
					if (stats != null)
					{
						stats.healthCurrent=0;
					}
				}
			}

			return true;
		}	

		// With no argument it ejects the local player's own name.
		if (parts[0] == "/eject" && this.gs.isSYSOP == true)
		{
			if (parts.Length > 1)
			{
				this.ctgNet.EjectPlayer(parts[1]);
			}else{
				this.ctgNet.EjectPlayer(ctgNetworkController.GetPlayerName());
			}

			return true;
		}

		if (parts[0] == "/chillout" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				ctgShipComponent[] components=localPlayer.GetComponentsInChildren<ctgShipComponent>();
				if (components != null)
				{
					foreach (ctgShipComponent sc in components)
					{
						if (sc.coolDownLeft > 0)
						{
							sc.coolDownLeft=0;
						}
					}
				}
			}
				
			return true;
		}
		
		if (parts[0] == "/nobuffer" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				ctgNetworkObject no=localPlayer.GetComponent<ctgNetworkObject>();
				if (no != null)
				{
					no.updateSystem=ctgNetworkObject.UpdateSystem.WithoutBuffer;
				}
			}
			
			return true;
		}
		
		if (parts[0] == "/dontlerp" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				ctgNetworkObject no=localPlayer.GetComponent<ctgNetworkObject>();
				if (no != null)
				{
					no.dontlerp=true;
				}
			}
			
			return true;
		}

		if (parts[0] == "/chasecam" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				Transform ct=localPlayer.transform.FindChild("Cameras");

				if (ct != null)
				{
					Transform ft=ct.FindChild("Follow");
					if (ft != null)
					{
						Vector3 p=new Vector3(0, 0, 0);

						// Arguments are whole numbers for the Follow camera's local y and z; x is
						// always 0, e.g. "/chasecam 5 -20" gives (0, 5, -20).
						if (parts.Length > 1)
						{
							p.y=ctgGlobalVariables.CheckInt(parts[1]);
						}
						
						if (parts.Length > 2)
						{
							p.z=ctgGlobalVariables.CheckInt(parts[2]);
						}
						
						ft.localPosition=p;
					}
				}
			}
			
			return true;
		}

		if (parts[0] == "/chasespeed" && this.gs.isSYSOP == true)
		{
			Camera c=Camera.main;

			if (c != null)
			{
				ctgCamera cam=c.GetComponent<ctgCamera>();

				if (cam != null)
				{
					if (parts.Length > 1)
					{
						cam.posSpeed=ctgGlobalVariables.CheckFloat(parts[1]);
					}

					if (parts.Length > 2)
					{
						cam.rotSpeed=ctgGlobalVariables.CheckFloat(parts[2]);
					}
				}
			}
			
			return true;
		}


		if (parts[0] == "/networkdebug" && this.gs.isSYSOP == true)
		{
			bool inRoom=this.ctgNet.InRoom();
			
			if (inRoom == true)
			{
				string networkDebug=this.ctgNet.GetDebug();
				string networkProp=this.ctgNetProp.GetDebug();
				this.gs.RequestFeedback(this.gs.userName + " NetworkDebug\n" + networkDebug + "\n" + networkProp);
			}
			
			return true;
		}

		if (parts[0] == "/forceexit" && this.gs.isSYSOP == true)
		{
			bool inRoom=this.ctgNet.InRoom();
			
			if (inRoom == true)
			{
				this.ctgNet.SendForceExitToMenu();
			}
			
			return true;
		}

		// In Global a SYSOP broadcast is returned as not handled so it is sent as chat, where
		// CheckGlobalChannel recognises it; in any other channel it is swallowed.
		if (parts[0] == "/broadcast" && this.gs.isSYSOP == true)
		{
			if (currentChannel == ChannelType.Global)
			{
				return false;
			}
			return true;
		}

		if (parts[0] == "/comeatmebros" && this.gs.isSYSOP == true)
		{
			ctgGameType type=this.ctgGlobal.GetGameType();

			if (type != null)
			{
				if (this.uiBuilder.chatText != null)
				{
					// Only fills the builder chat box with a ready-made broadcast naming the
					// current game type; the user still has to send it.
					this.uiBuilder.chatText.value="/broadcast I am currently in " + type.gameName + "\\nCome at me bros!";
				}
			}
			
			return true;
		}

		if (parts[0] == "/nearclip" && this.gs.isSYSOP == true && parts.Length == 2)
		{
			if (Camera.main != null)
			{
				Camera.main.nearClipPlane=ctgGlobalVariables.CheckFloat(parts[1]);
			}

			GameObject _spaceCamera=GameObject.Find("_spaceCamera");
			
			if (_spaceCamera != null)
			{
				_spaceCamera.camera.nearClipPlane=ctgGlobalVariables.CheckFloat(parts[1]);
			}

			return true;
		}
		
		if (parts[0] == "/farclip" && this.gs.isSYSOP == true && parts.Length == 2)
		{
			if (Camera.main != null)
			{
				Camera.main.farClipPlane=ctgGlobalVariables.CheckFloat(parts[1]);
			}

			GameObject _spaceCamera=GameObject.Find("_spaceCamera");
			
			if (_spaceCamera != null)
			{
				_spaceCamera.camera.farClipPlane=ctgGlobalVariables.CheckFloat(parts[1]);
			}
			
			return true;
		}

		if (parts[0] == "/thrust" && this.gs.isSYSOP == true && parts.Length == 2)
		{
			if (localPlayer != null)
			{
				ctgEngine e=localPlayer.GetComponentInChildren<ctgEngine>();

				if (e != null)
				{
					e.thrustForce=ctgGlobalVariables.CheckFloat(parts[1]);
				}
			}
			
			return true;
		}
		
		if (parts[0] == "/rotate" && this.gs.isSYSOP == true && parts.Length == 2)
		{
			if (localPlayer != null)
			{
				ctgEngine e=localPlayer.GetComponentInChildren<ctgEngine>();
				
				if (e != null)
				{
					e.rotateSpeed=ctgGlobalVariables.CheckFloat(parts[1]);
				}
			}
			
			return true;
		}
		
		if (parts[0] == "/roll" && this.gs.isSYSOP == true && parts.Length == 2)
		{
			if (localPlayer != null)
			{
				ctgEngine e=localPlayer.GetComponentInChildren<ctgEngine>();
				
				if (e != null)
				{
					e.rollFactor=ctgGlobalVariables.CheckFloat(parts[1]);
				}
			}
			
			return true;
		}

		if (parts[0] == "/datspam" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				ctgDropAThing e=localPlayer.GetComponentInChildren<ctgDropAThing>();
				
				if (e != null)
				{
					e.coolDown=0.1f;
					e.timeForScan=0.1f;
					e.spamMode=true;
				}
			}
			
			return true;
		}

		if (parts[0] == "/master" && this.gs.isSYSOP == true)
		{
			this.ctgNet.MakeMeMaster();
			return true;
		}

		if (parts[0] == "/action" && this.gs.isSYSOP == true && parts.Length > 1)
		{
			this.actionController.ParseActionAtCurrentLocation(parts[1]);

			return true;
		}

		if (parts[0] == "/stopactions" && this.gs.isSYSOP == true && parts.Length == 1)
		{
			this.actionController.StopAllActions();
			
			return true;
		}

		// /coord and /coords set a new desired location from a coordinate name and clear the
		// scenario before requesting the move; non-SYSOP use falls through to chat.
		if (parts[0] == "/coord" || parts[0] == "/coords")
		{
			if (this.gs.isSYSOP == true)
			{
				if (localPlayer != null)
				{
					if (parts.Length > 1)
					{
						this.ctgGlobal.nextDesiredLocation=ctgGameType.NameToCoords(parts[1]);
						this.ctgGlobal.nextDesiredScenario=string.Empty;
						this.ctgNet.SetDesiredLocation(this.ctgGlobal.nextDesiredLocation, this.ctgGlobal.nextDesiredScenario, this.ctgGlobal.nextDesiredScenarioName, teamName, this.ctgGlobal.nextDesiredFaction);
					}
				}
				
				return true;
			}
		}

		if (parts[0] == "/shiptype" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				if (parts.Length > 1)
				{
					this.sceneController.ResetShipType(parts[1]);
				}
			}
			
			return true;
		}

		if (parts[0] == "/shadowban")
		{
			if (this.gs.isSYSOP == true || this.gs.isCHATMOD == true)
			{
				if (parts.Length > 1)
				{
					gs.RequestShadowban(parts[1]);
				}
				
				return true;
			}
		}

		if (parts[0] == "/warp" && this.gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				ctgWarpDrive wd=localPlayer.GetComponentInChildren<ctgWarpDrive>();

				if (wd != null)
				{
					wd.coolDownLeft=0;
					this.ctgNet.SetDesiredLocation(this.ctgGlobal.nextDesiredLocation, this.ctgGlobal.nextDesiredScenario, this.ctgGlobal.nextDesiredScenarioName, teamName, this.ctgGlobal.nextDesiredFaction);
					PlayButtonPress();
				
					if (localPlayerInterface != null)
					{
						localPlayerInterface.RemoteSendData("b|s");
					}
				}
			}	
			return true;
		}

		// Always consumed. It forwards to the main menu only when connected, outside a room, and
		// either SYSOP or on LAN; mainMenu must have been set through SetMainMenu.
		if (parts[0] == "/join" )
		{
			if (ctgNetworkController.IsConnected())
			{
				if (this.ctgNet.InRoom() == false)
				{
					if (this.gs.isSYSOP == true || this.ctgNet.networkSystem == ctgNetworkController.NetworkSystem.LAN)
					{
						try
						{
							this.mainMenu.ProcessCommand(s);
						}catch{}
					}
				}
			}

			return true;
		}

		if (parts[0] == "/clearex")
		{
			this.ctgGlobal.exFile=string.Empty;
			AddLogMessage("Cleared");
			return true;
		}

		// These ship commands are forwarded as the whole raw text to the team's ship by network
		// message.
		if (parts[0].StartsWith("/switches") || parts[0] == "/timeleft" || parts[0] == "/timelimit" || parts[0] == "/updatetimeleft" || parts[0] == "/aion" || parts[0] == "/aioff")
		{
			if (gs.isSYSOP == true)
			{
				this.ctgNet.SendCommandToShip(teamName, s);
				return true;
			}
		}

		// Sends the raw command to the object ID of the ship console's selected object, or reports
		// an error when nothing is selected.
		if (parts[0].StartsWith("/targetchat"))
		{
			if (this.gs.isSYSOP == true)
			{
				if (this.shipConsole != null)
				{
					GameObject t=shipConsole.GetCurrentSelectedObject();

					if (t != null)
					{
						ctgInterface ti=t.GetComponent<ctgInterface>();
						if (ti != null)
						{
							this.ctgNet.SendMsgFromScript(ti.ObjectID(), s);
						}
					}else{
						AddErrorMessage("You need to target a ship to use targetchat.");
					}
					return true;
				}
			}
		}

		if (parts[0] == "/loadex")
		{
			string bb=string.Empty;
			
			if (parts.Length > 1)
			{
				bb=parts[1];
			}

			if (this.gs.isSYSOP == true)
			{
				this.ctgGlobal.LoadEx(bb, this);
			}

			return true;
		}

		// Consumed without a SYSOP check; the file name is empty when no argument is given.
		if (parts[0] == "/loadgmscript")
		{
			string fileName=string.Empty;
			
			if (parts.Length > 1)
			{
				fileName=parts[1];
			}
			
			this.gs.LoadGMScript(fileName);
			
			return true;
		}

		if (parts[0] == "/roomready" && gs.isSYSOP == true)
		{
			this.ctgNet.SetRoomStateReady();
			return true;
		}

		if (parts[0] == "/weaponspam" && gs.isSYSOP == true)
		{
			if (localPlayer != null)
			{
				ctgWeapon[] weapons=localPlayer.GetComponentsInChildren<ctgWeapon>();
				
				if (weapons == null)
				{
					return true;
				}
				
				if (weapons.Length == 0)
				{
					return true;
				}
				
				for (int i=0; i < weapons.Length ; i++)
				{
					ctgWeapon w=weapons[i];
					w.coolDown=0.1f;
				}
			}
			
			return true;
		}

		// /w0 to /w3 edit the matching index of the weapons found under the local player, with
		// optional positional range, dps, coolDown and effectTime; e.g. "/w1 500 20" sets weapon 1
		// range 500 and dps 20. An index beyond the array is ignored.
		if (parts[0] == "/w0" || parts[0] == "/w1" || parts[0] == "/w2" || parts[0] == "/w3")
		{
			if (gs.isSYSOP == true)
			{
				if (localPlayer != null)
				{
					ctgWeapon[] weapons=localPlayer.GetComponentsInChildren<ctgWeapon>();
					
					if (weapons == null)
					{
						return true;
					}
					
					if (weapons.Length == 0)
					{
						return true;
					}

					int w=ctgGlobalVariables.CheckInt(parts[0].Replace("/w", string.Empty));

					if (w < weapons.Length)
					{
						ctgWeapon wpn=weapons[w];
						
						if (parts.Length > 1)
						{
							wpn.range=ctgGlobalVariables.CheckFloat(parts[1]);
						}
						
						if (parts.Length > 2)
						{
							wpn.dps=ctgGlobalVariables.CheckFloat(parts[2]);
						}
						
						if (parts.Length > 3)
						{
							wpn.coolDown=ctgGlobalVariables.CheckFloat(parts[3]);
						}
						
						if (parts.Length > 4)
						{
							wpn.effectTime=ctgGlobalVariables.CheckFloat(parts[4]);
						}						
					}
				}
				
				return true;
			}
		}

		// "/spawn name [count] [distance]": a second argument from above 0 up to 10 is taken as a
		// count and the third as distance, otherwise it is the distance. E.g. "/spawn x 3 500"
		// spawns 3 at 500, "/spawn x 5000" spawns 1 at 5000; distance defaults to 10000.
		if (parts[0] == "/spawn" && gs.isSYSOP == true)
		{
			if (parts.Length <= 1)
			{
				return false;
			}

			string objName=parts[1];
			float distance=10000;
			int count=1;

			if (parts.Length > 2)
			{
				distance=ctgGlobalVariables.CheckFloat(parts[2]);
			}

			if (distance > 0 && distance <= 10)
			{
				count=(int)distance;
				distance=10000;

				if (parts.Length > 3)
				{
					distance=ctgGlobalVariables.CheckFloat(parts[3]);
				}
			}

			// Short aliases expand to resource paths; any other name without "/" gets its resource
			// folder prefixed.
			if (objName.ToLower() == "soccerball")
			{
				objName="Environment/SoccerBall";
			}

			if (objName.ToLower() == "superturret")
			{
				objName="Scenarios/Alien-SuperTurret";
			}
			
			if (objName.ToLower() == "mothership")
			{
				objName="Alien-Mothership";
			}

			if (objName.ToLower() == "capturegate" || objName.ToLower() == "capturering")
			{
				objName="Scenarios/CaptureGate";
			}

			if (objName.Contains("/") == false)
			{
				objName=ctgGlobalVariables.ResourceFolder(objName) + objName;
			}

			for (int i=0; i < count ; i++)
			{
				location=ctgGameType.PosByDistance(distance);
				
				string s1=ctgGameType.GetTypeCode(objName);
				
				// Spawned object name: race for the object, a dash, its type code and a random
				// number from 100 to 998, with folder prefixes removed.
				string objUsername=ctgGlobalVariables.ColorToRace(objName) + "-" + s1 + UnityEngine.Random.Range(100, 999);
				objUsername=objUsername.Replace("Environment/", string.Empty).Replace("Scenarios/", string.Empty);
				string messageType="x";
				string guys=ctgAI.allTheGoodGuys + "|AIEnemy|AIAlly";
				string assetPack="Default";
				
				// The spawn data is newline-separated: header, message type, object name, allied
				// tag list, asset pack, each line ending in a newline.
				string spawnString="***" + "SPAWN" + "***\n";
				spawnString=spawnString + messageType + "\n";
				spawnString=spawnString + objUsername + "\n";
				spawnString=spawnString + guys + "\n";
				spawnString=spawnString + assetPack + "\n";
				
				ctgNet.RequestNetworkInstantiate(objName, spawnString, location, initialRotation);
			}
			
	
			return true;
		}

		return false;
	}

	/// <summary>
	/// Counts the current channel's messages that WillDisplay; zero for users who are neither
	/// logged in nor guests, or when the channel list or channel is missing.
	/// </summary>
	int MessagesToDisplay()
	{
		int rowsDisplayed=0;

		if (this.gs.IsLoggedIn() == false && this.gs.isGuest == false)
		{
			return rowsDisplayed;
		}

		if (this.channelList == null)
		{
			return rowsDisplayed;
		}

		ctgChatChannel channel=this.channelList[(int)currentChannel];

		if (channel == null)
		{
			return 0;
		}

		List<ctgChatMessage> messageList=channel.GetMessages(false);
		
		foreach (ctgChatMessage m in messageList)
		{
			if (m.WillDisplay() == true)
			{
				rowsDisplayed++;
			}
		}

		return rowsDisplayed;
	}

	/// <summary>
	/// Sends the typed text on the current channel. The placeholder counts as empty, an Enter with
	/// real text drops focus first, and slash commands handled by ParseMessage are never sent.
	/// Either way the text box is emptied afterwards.
	/// </summary>
	void SendMsg()
	{
		this.chatPollTimeLeft=this.chatPollTime;

		if (messageToSend == this.defaultText)
		{
			this.messageToSend=string.Empty;
		}

		if (justHitEnter == true)
		{
			if (messageToSend != string.Empty)
			{
				UnFocus();
			}
		}

		if (messageToSend == string.Empty)
		{
			return;
		}

		// Message id is the user name, a dash and a new GUID, e.g. "name-<guid>".
		string msgID=gs.userName + "-" + Guid.NewGuid().ToString();

		if (ParseMessage(messageToSend) == true)
		{
			hasSentMessage=true;
			justHitEnter=false;
			this.messageToSend=string.Empty;
			return;
		}
		
		this.ctgNet.SendChat(this.currentChannel, msgID, this.messageToSend);

		hasSentMessage=true;
		this.justHitEnter=false;
		this.messageToSend=string.Empty;
	}
}
