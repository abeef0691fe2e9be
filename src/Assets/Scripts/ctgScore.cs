/*
 * Shows the end-of-match score screen, then returns to the main menu or moves the crew into the
 * next scenario. Start copies the room properties, leaves the network room, scores every team with
 * GetScore, sums faction totals and picks the shown outcome and music. OnGUI draws the results
 * and, when a playlist is active, sets nextid from the playlist order. Update then either counts
 * down to LeaveThisScreen or runs NextGameLoop. On that path the captain creates or joins the
 * target room through CreateJoinLocation, other players poll once a second until the captain's
 * team exists there, and all switch to gameplay once the network reports ReadyToGo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ctgScore : ctgScene {
	private ctgChat chat;
	private ShipConsole shipConsole;
	private Dictionary<string, string> roomProperties;
	private ctgGameType currentGameType;
	private ctgOptions options;
	
	private bool everyoneLost=false;
	private bool htmlMode=false;
		
	private float xScale=1.0f;
	private float yScale=1.0f;
	private string finalGameStatus=string.Empty;
	private List<ctgTeam> sortedTeamList=new List<ctgTeam>();
				
	/// <summary>
	/// Summed final scores indexed by faction number; GetHighScore adds into it, so Start zeroes it
	/// before each scoring pass.
	/// </summary>
	private int[] factionScore=new int[10];
	/// <summary>
	/// Colour-tagged faction names shown as the result line; tied leaders are joined with ", ".
	/// </summary>
	private string winingFactionList=string.Empty;

	/// <summary>
	/// Seconds the screen waits before leaving by itself; countDownLeft runs from here down to zero
	/// in Update.
	/// </summary>
	float countDown=60.0f;
	float countDownLeft=60.0f;
	/// <summary>
	/// Game type id of the scenario to load next; empty means the exit goes to the main menu.
	/// </summary>
	string nextid=string.Empty;
		
				
	string currentTeam=string.Empty;
	int faction=-1;
	string hashedPassword=string.Empty;
	bool isCaptain=false;
	/// <summary>
	/// Set once the player has chosen to continue into another scenario; it hides the continue
	/// buttons and the countdown text and lets Update run NextGameLoop for the captain.
	/// </summary>
	bool turnOnLoop=false;
	string currentRoomName=string.Empty;
	
	/// <summary>
	/// Per-faction kill, death and point totals filled by CalculateTeamTotals and drawn as the
	/// faction "Total" rows.
	/// </summary>
	private int[] faction_playerKills=new int[10];
	private int[] faction_aiKills=new int[10];
	private int[] faction_deaths=new int[10];
	private int[] faction_points=new int[10];
	
	/// <summary>
	/// Seconds NextGameLoop allows before setting lostAtSea; the clamp keeps the remaining time at
	/// zero once it runs out.
	/// </summary>
	float timeToGetOutOfWarp=120.0f;
	float timeToGetOutOfWarpLeft=120.0f;
	bool lostAtSea=false;
	
	/// <summary>
	/// Retry interval in seconds for non-captains checking whether the captain's team exists in the
	/// target room.
	/// </summary>
	float lookForMaterializedShip=1.0f;
	float lookForMaterializedShipLeft=1.0f;
	
	bool warpCreatedRoom=false;
	bool warpCoolDown=false;
	bool warpInitializedRoom=false;
	
	/// <summary>
	/// Time of the captain's latest create or join attempt; NextGameLoop retries once more than 20
	/// seconds have passed since it.
	/// </summary>
	DateTime createJoinRoomTime=System.DateTime.Now;
		
	bool getOuttaHere=false;

	
	public ctgScore() {

		
			
			
			
				
	}
	
	public override void Initialize() {
					
		LoadBasics();
		chat=ctgChat.GetSceneChat();
		
		
		nextScene="mainMenu";
		
		initialized=true;
	}
	
	/// <summary>
	/// Start sets initialized to false just before its own check, so Initialize runs every time the
	/// screen starts.
	/// </summary>
	public override void Start() {
						
		countDownLeft=countDown;
				
		options=ctgOptions.GetSceneOptions();
		if(options!=null) {
			options.HideAll();
		}
		
		isReady=false;
		isExiting=false;
		initialized=false;
		htmlMode=false;
		
		GameObject radar=GameObject.Find("_radar");
		ctgRadarController rad=radar.GetComponent<ctgRadarController>();
		rad.display=false;
		
		everyoneLost=false;
		
		if(!initialized) {
			Initialize();
		}
					
		shipConsole=ShipConsole.GetSceneShipConsole();
		chat.ClearMessages();
		chat.currentChannel=ctgChat.ChannelType.Global;
		chat.enabled=false;
				
		
						
		isCaptain=false;
		faction=-1;
		currentTeam=string.Empty;
		hashedPassword=string.Empty;
		nextid=string.Empty;
		currentRoomName=string.Empty;
		
		// Room data is copied and the room name saved before LeaveRoom, because GetRoomProperty
		// and CreateJoinLocation read these copies after the room has been left.
		roomProperties=ctgNetProp.GetAllRoomProperties();
		currentRoomName=ctgNet.GetCurrentRoomName();
		
		ctgNet.LeaveRoom();
		ctgGamePlay.RemoveObjects();
		ctgUIBuilder.SetVisible(false);
		
		// A custom score page from either HTML or CSS switches to htmlMode, where OnGUI draws only
		// an OK button over the page.
		if (ctgGlobal.customScoreCSS != String.Empty || ctgGlobal.customScoreHTML != String.Empty)
        {
            htmlMode = true;
            uiBuilder.SetDocumentSimple(ctgGlobal.customScoreHTML, ctgGlobal.customScoreCSS);

            ctgUIBuilder.SetVisible(true);
        }	
		
		chat.displayPopup=false;
		
		ctgUIHelper.displayConsolePopup=false;
		
		string teamName=ctgGlobal.Get("teamName");
		currentTeam=teamName;

		string teamListString=GetRoomProperty("teamList");
				
		string ccl=ctgGlobal.Get("consoleName");
		if(ccl.ToLower()=="captain") {
			isCaptain=true;
		}
		
		ctgTeam[] teams=ctgTeam.FromTeamList(teamListString);
											
		//clear out old scores
		for(int i=0; i<factionScore.Length; i++) {
			factionScore[i]=0;
		}
		
		
		
		ClearFactionTotals();
		CalculateTeamTotals(teams);
		
				
		finalGameStatus=ctgGlobal.Get("finalGameStatus");
		if(finalGameStatus==string.Empty) {
			finalGameStatus="Score";
		}
					
							
		// The raw status is logged before any of the rewrites below.
		ctgServer.Logger.Log(GetType().ToString(),finalGameStatus);
		
		int commanderOnlyFaction=-1;
		// A status such as "War-2" logs faction 2 and is then handled like a plain "Score" result.
		if(finalGameStatus.StartsWith("War-")) {
			commanderOnlyFaction=ctgGlobalVariables.CheckInt(finalGameStatus.Replace("War-",String.Empty));
			finalGameStatus="Score";
			ctgServer.Logger.Log(GetType().ToString(),"Winning faction looks like: "+commanderOnlyFaction);
		}
		
		
					
		// Besides returning the best single team score, this call writes each team's finalScore,
		// which the sort below depends on.
		int highScore=GetHighScore(teams,factionScore);
					
		int myScore=0;
		currentGameType=ctgGlobal.GetGameType();
		
		// Highest faction total; with totals [1200, 1200, 500] it is 1200, and both of the first
		// two factions are listed as winners.
		int winningFactionNCCScore=0;
		for(int i=0; i<factionScore.Length; i++) {
			if(factionScore[i]>winningFactionNCCScore) {
				winningFactionNCCScore=factionScore[i];
			}
		}
		
		
		ctgTeam myTeam=ctgTeam.FindTeam(ctgNetProp,teamName);
		if(myTeam!=null) {
			myScore=GetScore(myTeam);
			faction=myTeam.faction;
			hashedPassword=myTeam.hashedPassword;
		}
		
		
		
		
		
		bool won=false;
		bool haveFactions=false;
		if(currentGameType!=null) {
						
			if(everyoneLost) {
				winingFactionList="No one";
			}
			else if(currentGameType.numberOfTeams>1) {
				haveFactions=true;
				// In "Score" mode every faction whose total equals the best is listed, and the
				// player has won if their faction is one of them. If every total is 0, every
				// faction in the colour list matches.
				if(finalGameStatus=="Score") {
					for(int i=0; i<currentGameType.teamColorList.Length; i++) {
						if(factionScore[i]==winningFactionNCCScore) {
							string teamColor=currentGameType.teamColorList[i];
							string teamName2=currentGameType.teamNameList[i];
							if(winingFactionList!=string.Empty) {
								winingFactionList+=", ";
							}
							winingFactionList+="<color="+teamColor+">"+teamName2+"</color>";
							if(i == faction) {
								won=true;
							}
						}
					}
				}
				else {
					for(int i=0; i<currentGameType.teamColorList.Length; i++) {
						string teamColor=currentGameType.teamColorList[i];
						string teamName2=currentGameType.teamNameList[i];
						if(finalGameStatus=="Success" && i == faction) {
							winingFactionList+="<color="+teamColor+">"+teamName2+"</color> Wins!";
						}
						if(finalGameStatus=="Failure" && i != faction) {
							winingFactionList+="<color="+teamColor+">"+teamName2+"</color> Wins!";
						}
						if(finalGameStatus.StartsWith("Success-")) {
							int fac=CheckInt(finalGameStatus.Replace("Success-",String.Empty));
							if(fac==i) {
								winingFactionList+="<color="+teamColor+">"+teamName2+"</color> Wins!";
							}
							
						}
					}
				}
			}
			
		}
		
		sortedTeamList=new List<ctgTeam>();
		sortedTeamList.AddRange(teams);
		
		// Sorts highest finalScore first so OnGUI lists the strongest team at the top.
		sortedTeamList.Sort(delegate (ctgTeam x, ctgTeam y)  {
				return y.finalScore.CompareTo(x.finalScore);
			}
		);
				
		// A "Score" result becomes Success or Failure for the player: faction players go by the
		// faction tie check above, and players without a faction succeed when their team score
		// reaches the overall high score, ties included.
		if(finalGameStatus=="Score") {
			if(myTeam!=null) {
							
				if(myTeam.faction>=0) {
					if(won) {
						finalGameStatus="Success";
					}
					else {
						finalGameStatus="Failure";
					}
				}
				else {
					if(myScore>=highScore) {
						finalGameStatus="Success";
					}
					else {
						finalGameStatus="Failure";
					}
				}
			}
			else {
				//spectators probably...
			}
		}
		// When true, the Lose track plays: on "Failure", or on "Success-N" where N is not the
		// player's faction.
		bool win=false;
		if(finalGameStatus=="Failure") {
			win=true;
		}
		
		if(finalGameStatus.StartsWith("Success-")) {
			int fac=CheckInt(finalGameStatus.Replace("Success-",String.Empty));
			if(fac!=faction) {
				win=true;
			}
		}
		
		if(win) {
			ctgAssets.CrossFadeMusic(ctgAssets.MusicType.Lose);
		}
		else {
			ctgAssets.CrossFadeMusic(ctgAssets.MusicType.Win);
		}
		
		
		isReady=true;
	
		
		// RequestSuccess is called only for a Success in a game type without several teams.
		if(finalGameStatus=="Success") {
			if(!haveFactions) {
			
				gs.RequestSuccess(string.Empty);
			}
		}
	}
	
	/// <summary>
	/// Computes each team's score with GetScore, stores it in finalScore, adds it to factionScore
	/// for teams with a faction, and returns the largest score. The result never drops below 0, and
	/// a null or empty array returns 0.
	/// </summary>
	public static int GetHighScore(ctgTeam[] teams,int[] factionScore) {
		
		int highScore=0;
		if(teams==null) return 0;
		foreach(ctgTeam team in teams) {
			int teamScore=GetScore(team);
			team.finalScore=teamScore;
			
			if(teamScore>highScore) {
				highScore=teamScore;
			}
			
			if(team.faction>=0) {
				factionScore[team.faction]+=team.finalScore;
			}
		}
		
		return highScore;
	}
	
	private void ClearFactionTotals() {
		for(int i=0; i<faction_playerKills.Length; i++) {
			faction_playerKills[i]=0;
			faction_aiKills[i]=0;
			faction_deaths[i]=0;
			faction_points[i]=0;
		}
	}
	
	/// <summary>
	/// Teams with a negative faction are skipped, so only faction members count toward the "Total"
	/// rows.
	/// </summary>
	private void CalculateTeamTotals(ctgTeam[] teams) {
		ClearFactionTotals();
		foreach(ctgTeam team in teams) {	
			int f=team.faction;
			if(f<0) continue;
			
			faction_playerKills[f]+=team.playerKills;
			faction_aiKills[f]+=team.aiKills;
			faction_deaths[f]+=team.deaths;
			faction_points[f]+=team.points;
		}
		
	}
	
	/// <summary>
	/// Points weigh heavily over kills: 2 points, 5 player kills, 4 AI kills and 3 deaths give
	/// 2000+15+8-3 = 2020.
	/// </summary>
	public static int GetScore(ctgTeam team) {
		int teamScore=team.points*1000+team.playerKills*3+team.aiKills*2-team.deaths;
		return teamScore;
	}

	// Update is called once per frame
	public override void Update () {
		// Checked in priority order: an exit already under way wins, then the next-scenario loop,
		// and otherwise the auto-exit countdown.
		if(getOuttaHere) {
			FadeToExit();
		}
		else if(nextid!=string.Empty && isCaptain && turnOnLoop) {
			NextGameLoop();
		}
		else if(nextid!=string.Empty && !isCaptain) {
			NextGameLoop();
		}
		else {
			countDownLeft=Mathf.Clamp(countDownLeft-Time.deltaTime,0.0f,countDown);
			if(countDownLeft<=0.0f) {
				LeaveThisScreen();
			}
			
			
		}
	}
	
					
	public override void OnGUI()  {
		
		if(!initialized) {
			Initialize();
		}
		
		ctgUIHelper.GetScale(out xScale,out yScale);	
		
		joystick.CheckJoystick();
		
		
		
		// With a custom page and no room, only a centred OK button is drawn, and the rest of the
		// screen is skipped.
		if(htmlMode && !ctgNet.InRoom()) {
			Rect rFullScreen=new Rect(0,0,Screen.width,Screen.height);	
			
			GUILayout.BeginArea(rFullScreen);
			
				
					
			GUILayout.FlexibleSpace();
		
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace();
			
			
			if(ctgUIHelper.GreenMediumButton(("OK"),rFullScreen) || joystick.AButtonPressed() || joystick.BButtonPressed()) {
				LeaveThisScreen();
			}
			
			
			GUILayout.FlexibleSpace();
		
			GUILayout.EndHorizontal();
			
			GUILayout.Space(yScale*20);
			
			GUILayout.EndArea();
			
			return;
			
		}
		
		if(ctgGlobal.waitingForAppStore) {
			ctgUIHelper.Message("Please wait...",true);
			return;
		}
		
		ctgUIHelper.BlackOut(0.80f);		
			
		string gameTypeString=GetRoomProperty("gameType");
		
		
		
		float width=1280.0f*xScale;
		
		Rect rCenterM=new Rect(Screen.width/2-width/2.0f,0,width,Screen.height);	
		
		GUILayout.BeginArea(rCenterM);
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		
		// True for multi-team game types other than Open Space; it selects the heading that shows
		// winingFactionList.
		bool buhuhuhButDudess=false;
		bool openSpaceFuckery=false;
		
		if(currentGameType.gameName=="Open Space") {
			openSpaceFuckery=true;
		}
		
		if(currentGameType!=null && currentGameType.numberOfTeams>1 && !openSpaceFuckery) {
			buhuhuhButDudess=true;
		}
		
		
		GUIStyle titleStyle=ctgUIHelper.nearlyAlmostLargeHeading;
		
		
		if(openSpaceFuckery) {
			
			
			
			ctgUIHelper.GUILayoutLabel(currentGameType.gameName+" ",titleStyle);
			
			
					
			GUI.color=ctgUIHelper.colorGreen;
			
			GUI.color=Color.white;
		}
		else if(currentGameType.useMap && currentGameType.id.Contains("capture")) {
			ctgUIHelper.GUILayoutLabel(currentGameType.gameName+" is over...",titleStyle);
			GUILayout.Space(60*yScale);
		}
		else if(buhuhuhButDudess) {
			ctgUIHelper.GUILayoutLabel(currentGameType.gameName+":",titleStyle);
					
			ctgUIHelper.GUILayoutLabel(" "+winingFactionList,titleStyle);
		}
		else if(finalGameStatus=="Success") {
			ctgUIHelper.GUILayoutLabel(currentGameType.gameName+":",titleStyle);
						
			GUI.color=ctgUIHelper.colorGreen;
			
			ctgUIHelper.GUILayoutLabel(" Success!",titleStyle);
			
			GUI.color=Color.white;
		}
		else if(finalGameStatus=="Failure") {
			ctgUIHelper.GUILayoutLabel(currentGameType.gameName+":",titleStyle);
						
			GUI.color=ctgUIHelper.colorRed;
			
			ctgUIHelper.GUILayoutLabel(" Failure!",titleStyle);
			
			GUI.color=Color.white;
		}
		else {
			ctgUIHelper.GUILayoutLabel(currentGameType.gameName,titleStyle);
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10*yScale);
					
		GUI.color=Color.grey;		
		ctgUIHelper.GUILayoutLabel(currentGameType.successDescription,ctgUIHelper.smallText);
		GUI.color=Color.white;
		GUILayout.Space(40*yScale);
		
		
		
	
		float totalWidth=400*xScale;
		float statWidth=190*xScale;
		float statSpace=50*xScale;
		
		
		
		if(everyoneLost && !openSpaceFuckery) {
			ctgUIHelper.GUILayoutLabel("All sides lost. There is no winner!",ctgUIHelper.largeHeading);
			GUILayout.Space(10*yScale);
		}
		else {
		
		
			GUI.color=Color.grey;
			GUILayout.BeginHorizontal();
			ctgUIHelper.GUILayoutLabel("Ship Name",ctgUIHelper.normalText,GUILayout.Width(totalWidth));
			if(currentGameType.collectibleName!=string.Empty) {
				string collect=currentGameType.collectibleName;
				// Collectible names starting with "Time " shorten to "Time" so the column heading
				// stays narrow.
				if(collect.StartsWith("Time ")) {
					collect="Time";
				}
				ctgUIHelper.GUILayoutLabel(collect,ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
				GUILayout.Space(statSpace);
			}
			ctgUIHelper.GUILayoutLabel("Player Kills",ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
			GUILayout.Space(statSpace);
			ctgUIHelper.GUILayoutLabel("AI Kills",ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
			GUILayout.Space(statSpace);
			ctgUIHelper.GUILayoutLabel("Deaths",ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
			GUILayout.EndHorizontal();
			
			GUI.color=Color.white;
			GUILayout.Space(20*yScale);
		
			
			// Draws one summed row per faction before the team rows; faction is set on each row so
			// GUIScoreRow colours its name.
			if(currentGameType.numberOfTeams>1) {
				for(int i=0; i<currentGameType.numberOfTeams; i++) {
					ctgTeam t=new ctgTeam();
					t.faction=i;
					t.teamName=currentGameType.teamNameList[i]+" Total";
					t.playerKills=faction_playerKills[i];
					t.aiKills=faction_aiKills[i];
					t.deaths=faction_deaths[i];
					t.points=faction_points[i];
					
					
					GUIScoreRow(t,totalWidth,statWidth,statSpace);
					GUILayout.Space(12.0f*yScale);
				}
				GUILayout.Space(20*yScale);
			}
			
			// Game types whose id contains "ball" show only the faction totals, with no rows for
			// single teams.
			if(currentGameType.id.Contains("ball")) {
				
			}
			else {
				foreach(ctgTeam team in sortedTeamList) {
					
					GUIScoreRow(team,totalWidth,statWidth,statSpace);
					
					GUILayout.Space(12.0f*yScale);
					
				}
			}
		}
		GUILayout.Space(40*yScale);
		
		string buttonString="Returning to main menu: ";
		
		// nextid is set here from the playlist while drawing. In the '|' list "a|b|c" the current
		// id "b" gives "c", the last id "c" gives none, and an id not in the list leaves index at
		// 0, so "b" is picked.
		if(ctgGlobal.GetCurrentPlaylist()!=string.Empty) {
			
			
						
			string currId=currentGameType.id;
			ctgGameType playlist=ctgGlobal.GetGameType(ctgGlobal.GetCurrentPlaylist());
			
			if(playlist!=null) {
			
				int index=0;
				string[] s=playlist.idlist.Split(new Char[]{'|'});
				for(int i=0; i<s.Length; i++) {
					if(s[i]==currId) {
						index=i;
						break;
					}
				}
				
				if(index<s.Length-1) {
					nextid=s[index+1];
					ctgGameType nextGameType=ctgGlobal.GetGameType(nextid);
					if(nextGameType!=null) {
						buttonString=ctgUIHelper.LanguageFilter("Next Scenario")+" <color="+ctgUIHelper.colorGreenHex+">"+ctgUIHelper.LanguageFilter(nextGameType.gameName)+"</color>";
					}
				}
			}
		}
		else if(nextid!=string.Empty) {
			ctgGameType nextGameType=ctgGlobal.GetGameType(nextid);
			if(nextGameType!=null) {
				buttonString="<color="+ctgUIHelper.colorGreenHex+">"+ctgUIHelper.LanguageFilter(nextGameType.gameName)+"</color>";
			}
			
		}
		
		if(nextid!=string.Empty && !isCaptain) {
			buttonString+=": <color="+ctgUIHelper.colorRedHex+">Waiting for your captain!</color>";
			
		}
		else if(!turnOnLoop) {
			// Shows whole seconds left; the "0" format rounds, so 42.6 shows as 43.
			buttonString+=": "+countDownLeft.ToString("0");
		}
		
		GUILayout.BeginHorizontal();
		
		// Menu clears nextid first, so LeaveThisScreen takes the main-menu exit even during a
		// playlist.
		if(ctgUIHelper.RedMediumButton("Menu",rCenterM) || joystick.BButtonPressed()) {
			nextid=string.Empty;
			LeaveThisScreen();
		}
		
		GUILayout.Space(40*xScale);
		
		if(ctgGlobal.GetCurrentPlaylist()==string.Empty) {
			
			
			if(!turnOnLoop) {
				// Outside a playlist, Play Again queues the current game type as nextid, which
				// starts the same next-scenario path as a playlist.
				if(ctgUIHelper.GreenButton("Play Again",ctgUIHelper.wideButton,true,rCenterM) || joystick.AButtonPressed()) {
					turnOnLoop=true;
					nextid=currentGameType.id;
					LeaveThisScreen();
				}
			}
		}
		else if(nextid!=string.Empty && isCaptain) {
			if(!turnOnLoop) {
						
				if(ctgUIHelper.GreenButton("Next Scenario >",ctgUIHelper.wideButton,true,rCenterM)  || joystick.AButtonPressed()) {
					turnOnLoop=true;
					LeaveThisScreen();
				}
			}
		}
		
		
		GUILayout.EndHorizontal();
		
		GUILayout.Space(20*yScale);
		
		
		GUI.color=Color.grey;
		if(nextid!=string.Empty) {
			GUI.color=Color.white;
		}
		ctgUIHelper.GUILayoutLabel(buttonString,ctgUIHelper.superSmallText);
		
		GUI.color=Color.white;
		
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndArea();
		
		
		
		base.OnGUI();
	}
	
	/// <summary>
	/// Draws one row with the team name in its faction colour, then points when the game type names
	/// a collectible, then player kills, AI kills and deaths, each in its own colour.
	/// </summary>
	private void GUIScoreRow(ctgTeam team,float nameWidth,float statWidth,float statSpace) {
		
		
		
		GUILayout.BeginHorizontal();
		
		string name=(team.teamName);
		
		
		if(team.faction>=0 && currentGameType!=null) {
			
			string teamColor=currentGameType.teamColorList[team.faction];
			
			name="<color="+teamColor+">"+name+"</color>";
		}
		
		ctgUIHelper.GUILayoutLabel(name,ctgUIHelper.normalText,GUILayout.Width(nameWidth));
		
		if(currentGameType.collectibleName!=string.Empty) {
			GUI.color=ctgUIHelper.colorYellow;
			ctgUIHelper.GUILayoutLabel((team.points).ToString(),ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
		}
		
		GUI.color=ctgUIHelper.colorGreen;
		ctgUIHelper.GUILayoutLabel((team.playerKills).ToString(),ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
		GUILayout.Space(statSpace);
		
		GUI.color=ctgUIHelper.colorBlue;
		ctgUIHelper.GUILayoutLabel((team.aiKills).ToString(),ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
		GUILayout.Space(statSpace);
		
		GUI.color=ctgUIHelper.colorRed;
		ctgUIHelper.GUILayoutLabel((team.deaths).ToString(),ctgUIHelper.normalTextCentered,GUILayout.Width(statWidth));
		
		GUI.color=Color.white;
		
		
		GUILayout.EndHorizontal();	
	}
	
	/// <summary>
	/// With no nextid it starts the fade to the main menu. Otherwise it sets turnOnLoop, and only
	/// the captain starts the room search here, since other players reach CreateJoinLocation
	/// through NextGameLoop.
	/// </summary>
	public void LeaveThisScreen() {
		
		// The select sound plays only on the first call, before the exit flag is set.
		if(!getOuttaHere) {
			PlayButtonSelect();
		}
		
		ctgUIBuilder.SetVisible(false);
		
		if(nextid == string.Empty) {
			
			nextScene="mainMenu";
			getOuttaHere=true;
		}
		
		else {
			turnOnLoop=true;
			
			if(isCaptain) {
				
				
				CreateJoinLocation();
				
				
			}
			
			
		}
		
			
	}
	
	/// <summary>
	/// Runs every frame while waiting for the next scenario. The captain retries after a failed
	/// join or a 20-second timeout, a non-captain retries when its one-second timer runs out, and
	/// both move to gameplay once the network status is ReadyToGo.
	/// </summary>
	private void NextGameLoop() {
	
		timeToGetOutOfWarpLeft=Mathf.Clamp(timeToGetOutOfWarpLeft-Time.deltaTime,0.0f,timeToGetOutOfWarp);
		if(timeToGetOutOfWarpLeft<=0.0f) {
			lostAtSea=true;
		}
		
			
		TimeSpan ts=System.DateTime.Now.Subtract(createJoinRoomTime);

		double seconds=ts.TotalSeconds;
		
		
		
		if(isCaptain) {
						
			if(ctgNet.joinRoomFailed || seconds > 20) {
				ctgNet.joinRoomFailed=false;
				//we need to try this again...
				CreateJoinLocation();
			}
		}
		else if(lookForMaterializedShipLeft>0.0f) {
			
			lookForMaterializedShipLeft=Mathf.Clamp(lookForMaterializedShipLeft-Time.deltaTime,0.0f,lookForMaterializedShip);
			if(lookForMaterializedShipLeft<=0.0f) {
				//we need to try this again...
				CreateJoinLocation();
			}
			
		}
		

		
		if(ctgNet.statusCode==ctgNetworkController.StatusCode.ReadyToGo) {
			ctgServer.Logger.Log(GetType().ToString(),"Room is ready to go...");
			
			// The chosen game type is stored globally before the room is set up and the scene
			// changes to gameplay with the "warpin" entry.
			ctgGlobal.Set("gameType",nextid);
			ctgGameType game=ctgGlobal.GetGameType(nextid);
			
			ctgNet.InitializeRoom(game,isCaptain,currentTeam,String.Empty,faction,hashedPassword,"warpin");
			nextScene="gamePlay";
			getOuttaHere=true;
			return;
			
			
		}
		
	}
	
	/// <summary>
	/// Builds the target room name as base, instance and playlist joined by '|'. For a game without
	/// a map, base "arena", instance "3" and playlist "p" give "arena||3|p". With a map the base is
	/// the room prefix at the start location of the player's team.
	/// </summary>
	private void CreateJoinLocation() {
		ctgServer.Logger.Log(GetType().ToString(),"CreateJoinLocation()");
		
		ctgGlobal.currentCoords=ctgGlobal.nextDesiredLocation;
		
		ctgGameType gameType=ctgGlobal.GetGameType(nextid);
		if(gameType==null) {
			return;
		}
		
		string rootRoomName=gameType.roomName;
				
		string teamName="White";
		
		if(gameType.useMap) {
			
			// A faction past the end of the team list is reset to 0 in the field itself, and a
			// negative faction reads index 0 without changing the field.
			if(currentGameType.teamNameList!=null && currentGameType.teamNameList.Length>0) {
				if(faction>=currentGameType.teamNameList.Length) {
					faction=0;
				}
				teamName=currentGameType.teamNameList[Math.Max(faction,0)];
			}
			ctgLocation startLocation=gameType.map.GetStartLocation(teamName);
						
			ctgGlobal.currentCoords=startLocation.coords;
			
			ctgLocation ctgLoc=gameType.map.FindLocation(ctgGlobal.currentCoords);
			rootRoomName=ctgLoc.roomPrefix;
			
			
			
		}
		else {
			rootRoomName=rootRoomName+"|";
		}
		
		rootRoomName=rootRoomName+"|"+ctgGlobal.currentInstance;
		
		rootRoomName=rootRoomName+"|"+ctgGlobal.GetCurrentPlaylist();
		
		
		bool joinOrCreate=true;
		bool teamExists=false;
		
		if(!isCaptain) {
			
			// Non-captains do nothing while their retry timer runs, which limits room lookups to
			// one per second.
			if(lookForMaterializedShipLeft>0.0f) {
				return;
			}
			
			
			string warpJoin=ctgNet.LookForRoomAndTeam(currentRoomName,rootRoomName,currentTeam,out joinOrCreate,out teamExists);
			
			
			
			if(!teamExists) {
				ctgServer.Logger.Log(GetType().ToString(),"Captain has not materialized ship yet...");
				
				lookForMaterializedShipLeft=lookForMaterializedShip;
			}
			else {
				ctgServer.Logger.Log(GetType().ToString(),"Found team! joining room...");
				ctgNet.JoinRoom(warpJoin);
			}
						
			warpCreatedRoom=false;
			warpInitializedRoom=false;
		
		}
		else {
		
			ctgNet.LookForRoomAndTeam(currentRoomName,rootRoomName,currentTeam,out joinOrCreate,out teamExists);
			// Restarts the captain's 20-second retry window on every attempt.
			createJoinRoomTime=System.DateTime.Now;
			warpCreatedRoom=false;
			
			warpInitializedRoom=false;
			
			// Creates the room when the lookup reports it should. Instance type 2 makes it
			// private.
			if(joinOrCreate) {
				//create...
				
				bool isPrivate=false;
				if(gameType.instanceType == 2) {
					isPrivate=true;
				}
				
				warpCreatedRoom=true;
				ctgNet.CreateRoom(rootRoomName,isPrivate);
			}
			else {
				
				ctgServer.Logger.Log(GetType().ToString(),"Joining room...");
				
				ctgNet.JoinRoom(rootRoomName);
			}
						
		}
			
			
		
	}
		
	/// <summary>
	/// For "teamList" a non-empty "storedTeamList" global takes precedence over the room copy, and
	/// a missing key gives an empty string.
	/// </summary>
	private string GetRoomProperty(string s) {
		//properties that may change after this request
		if(s=="teamList") {
			string ts=ctgGlobal.Get("storedTeamList");
			if(ts!=string.Empty) {
				return ts;
			}
		}
		
		
		if(!roomProperties.ContainsKey(s)) {
			return string.Empty;
		}
		return roomProperties[s];
	}
			
	private void PlayButtonPress() {
		ctgGlobal.PlayButtonPress();
	}
	
	private void PlayButtonSelect() {
		ctgGlobal.PlayButtonSelect();
	}
	
	/// <summary>
	/// An unparseable string gives 0, so "Success-x" is treated as faction 0.
	/// </summary>
	private int CheckInt(string s) {
		//safe convert from string to integer
		int a=0;
		Int32.TryParse(s,out a);
		return a;
	}
}
