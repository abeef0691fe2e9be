/*
 * Draws the main menu's modal panels with Unity's immediate-mode GUI: a required-update prompt,
 * the network setup panel, the credits panel, and the row of option buttons. Each Draw method runs
 * on every GUI pass. It builds a centred Rect sized in reference units times xScale/yScale, then
 * lays out controls inside it with GUILayout. Panels open when DrawOptionbuttons sets a flag such
 * as drawingNetworkSettings, and they close when their OK button clears it. Joystick input is
 * merged with mouse clicks by ORing button presses into each click test.
 */
using System;
using UnityEngine;

public partial class ctgMainMenu : ctgScene {

	/// <summary>
	/// Shows a centred 1600x400 (scaled) prompt that offers no way to dismiss it. A click on Go, or
	/// a press of either joystick A or B, opens the URL returned by version.GetNewVersionURL().
	/// </summary>
	void DrawNeedNewVersion(){
		float ww= 1600*xScale;
		float hh=  400*yScale;
		ctgUIHelper.BlackOut(0.5f);
		// Centring example: at xScale 1 on a 1920-wide screen, x = 960 - 800 = 160, so the panel
		// spans 160 to 1760.
		Rect r = new Rect((Screen.width/2)-(ww/2),(Screen.height/2)-(hh/2),ww,hh);
	    GUILayout.BeginArea(r);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	    ctgUIHelper.GUILayoutLabel( "There is a newer version of Quintet." , ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(20*yScale);
		ctgUIHelper.GUILayoutLabel( "It is required so you can play with other players." , ctgUIHelper.normalTextCentered);
		
		GUILayout.Space(20*yScale);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (ctgUIHelper.GreenMediumButton("Go", r)||joystick.AButtonPressed()||joystick.BButtonPressed()){
            Application.OpenURL(version.GetNewVersionURL());
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
		GUILayout.EndArea();
		
	}
	
	/// <summary>
	/// Plays the button sound and switches ctgNet to server i. It then zeroes timeOffLineLeft and
	/// menuIndex and calls Logout, the same reset used when the network system changes.
	/// </summary>
	void SetCurrentServer(int i){
		PlayButtonPress();
	    ctgNet.SetCurrentServer(i);	
		timeOffLineLeft=0;
	    menuIndex=0;
		Logout();	
	}
	
	
		
	/// <summary>
	/// Network setup panel with an Offline row, an Internet row, a row of server buttons and an OK
	/// button. Joystick focus is an index into btnNetworkSettingsListCurrent, which holds
	/// control-name strings. A row counts as joystick-selected when the focused name matches that
	/// row's name and A is pressed. HandleJoystick updates the index only after the layout is
	/// finished, so a move takes effect on the next pass.
	/// </summary>
	void DrawNetworkSettings(){

		// sanity check	
	    if (btnNetworkSettingsListIndex>=btnNetworkSettingsListCurrent.Length) {			
			btnNetworkSettingsListIndex=btnNetworkSettingsListCurrent.Length-1;
		}
		
						
		bool wasSelected=false;

        ctgUIHelper.BlackOut(0.5f);
		float ww= 1100*xScale;
		float hh= 1100*yScale;
		Texture2D tex = ctgUIHelper.roundRectGrid;
		Color c = ctgUIHelper.colorBlue;
		GUIStyle style = ctgUIHelper.normalTextCentered;
		GUIStyle style2= ctgUIHelper.normalTextCentered;

	    Color oc = ctgUIHelper.colorBlue; oc.a=0.8f;
		Rect r = new Rect((Screen.width/2)-(ww/2),(Screen.height/2)-(hh/2),ww,hh);
		GUI.color=oc;
		GUI.DrawTexture(r,tex);
		GUI.color=Color.white;
	    GUILayout.BeginArea(r);
		GUILayout.Space (40*yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	    ctgUIHelper.GUILayoutLabel( "Network Setup" , ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		float lssh = 80*xScale;
		float lssv = 80*yScale;
		
		GUILayout.Space (lssv);
		GUILayout.BeginHorizontal();
		    GUILayout.Space(lssh);
		    GUILayout.BeginVertical();
			    ctgUIHelper.GUILayoutLabel( "Offline" , ctgUIHelper.normalText );
			    GUILayout.Space(5*yScale); 
			    GUI.color = new Color(0.5f,0.5f,0.5f,1);
			    ctgUIHelper.GUILayoutLabel( "Just you. Absolutely no networking." , ctgUIHelper.smallText );
			    GUI.color = Color.white;
			GUILayout.EndVertical();
		
			GUILayout.FlexibleSpace();
		
		    GUILayout.BeginVertical();
		        wasSelected=false;
		        // The wasSelected flag lets a joystick A press on the focused entry act exactly
		        // like a mouse click on this row's Switch button.
		        if (btnNetworkSettingsListCurrent[btnNetworkSettingsListIndex]=="btnNetworkSetupOffline"){
					if (this.joystick.AButtonPressed()){
						
						wasSelected=true;
					}
				}
			    // The On style marks the system that is already active. Choosing it again
			    // re-applies the same system without the button sound. The Off branch plays
			    // PlayButtonPress first. Both branches reset timeOffLineLeft and menuIndex and
			    // call Logout.
			    if(ctgNet.networkSystem==ctgNetworkController.NetworkSystem.Offline) {
					// Gives the button the same name string that the joystick focus list compares
					// against.
					GUI.SetNextControlName("btnNetworkSetupOffline");
		            if(ctgUIHelper.BlueSmallButtonOn("Switch")||wasSelected) {
					    ctgNet.SetNetworkSystem(ctgNetworkController.NetworkSystem.Offline);
					    timeOffLineLeft=0;
	                    menuIndex=0;
		                Logout();
		            }
		        }
		        else {
					GUI.SetNextControlName("btnNetworkSetupOffline");
		            if(ctgUIHelper.BlueSmallButtonOff("Switch")||wasSelected) {
						PlayButtonPress();
					    ctgNet.SetNetworkSystem(ctgNetworkController.NetworkSystem.Offline);
					    timeOffLineLeft=0;
	                    menuIndex=0;
		                Logout();
		            }
		        }
		    GUILayout.EndVertical();
			GUILayout.Space(lssh);
		GUILayout.EndHorizontal();
		
		
	
		GUILayout.Space (lssv);
		GUILayout.BeginHorizontal();
		    GUILayout.Space(lssh);
		    GUILayout.BeginVertical();
			    ctgUIHelper.GUILayoutLabel( "Internet" , ctgUIHelper.normalText );
			    GUILayout.Space(5*yScale); 
			    GUI.color = new Color(0.5f,0.5f,0.5f,1);
			    ctgUIHelper.GUILayoutLabel( "Play with everyone everywhere!" , ctgUIHelper.smallText );
			    GUI.color = Color.white;
			GUILayout.EndVertical();
		
			GUILayout.FlexibleSpace();
		
		    GUILayout.BeginVertical();
		        wasSelected=false;
		        // Same selection pattern as the Offline row, keyed on "btnNetworkSetupInternet".
		        if (btnNetworkSettingsListCurrent[btnNetworkSettingsListIndex]=="btnNetworkSetupInternet"){
					if (this.joystick.AButtonPressed()){						
						wasSelected=true;
					}
				}
			    if(ctgNet.networkSystem==ctgNetworkController.NetworkSystem.Internet) {
					GUI.SetNextControlName("btnNetworkSetupInternet");
		            if(ctgUIHelper.BlueSmallButtonOn("Switch")||wasSelected) {
					    ctgNet.SetNetworkSystem(ctgNetworkController.NetworkSystem.Internet);
					    timeOffLineLeft=0;
	                    menuIndex=0;
		                Logout();
		            }
		        }
		        else {
					GUI.SetNextControlName("btnNetworkSetupInternet");
		            if(ctgUIHelper.BlueSmallButtonOff("Switch")||wasSelected) {
						PlayButtonPress();
					    ctgNet.SetNetworkSystem(ctgNetworkController.NetworkSystem.Internet);
					    timeOffLineLeft=0;
	                    menuIndex=0;
		                Logout();
		            }
		        }
		    GUILayout.EndVertical();
			GUILayout.Space(lssh);
		GUILayout.EndHorizontal();
			

		
		
		GUILayout.Space(20*yScale);
		GUILayout.BeginHorizontal();
		    GUILayout.Space(lssh);
		    // Draws one button per entry in serverArray, labelled from serverArrayNames at the
		    // same index, so the two arrays must have matching lengths. The current server is
		    // drawn in the On style and its click result is ignored. Any other server's click
		    // calls SetCurrentServer.
		    for(int i=0;i<ctgNetworkController.serverArray.Length;i++){
			    // Inserts a 10-unit gap before every button except the first.
			    if(i>0) {
				    GUILayout.Space(10*xScale);
			    }
			    if (i==ctgNet.currentServer){
					ctgUIHelper.GreenButton( ctgNetworkController.serverArrayNames[i], ctgUIHelper.superSmallButtonOnWide,true , r);
			    }
			    else {
				    if(ctgUIHelper.GreenButton( ctgNetworkController.serverArrayNames[i], ctgUIHelper.superSmallButtonOffWide,true , r)) {
					    SetCurrentServer(i);
				    }
			    }
		    }
		GUILayout.EndHorizontal();

	    GUI.color = Color.white;
	    GUI.color = Color.white;
		

  		
		GUILayout.Space(40*yScale);
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		wasSelected=false;
		// OK closes the panel by clearing drawingNetworkSettings and resetting menuIndex. It also
		// saves ctgNet.lanServer, trimmed of surrounding whitespace, to PlayerPrefs under
		// "lanServer".
		if (btnNetworkSettingsListCurrent[btnNetworkSettingsListIndex]=="btnNetworkSetupOK"){
			if (this.joystick.AButtonPressed()){				
				wasSelected=true;
			}
		}
		GUI.SetNextControlName("btnNetworkSetupOK");
		if(ctgUIHelper.GreenMediumButton("OK",r)||wasSelected) {
			PlayButtonSelect();
	        menuIndex=0;
		    drawingNetworkSettings=false;
		    PlayerPrefs.SetString("lanServer"  , ctgNet.lanServer.Trim());
		}	
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();


		
		GUILayout.Space (40*yScale);
		
		GUILayout.EndArea();
		
		// Runs after EndArea. The returned index becomes the focused entry that the name
		// comparisons read on the next pass.
		btnNetworkSettingsListIndex=ctgUIHelper.HandleJoystick(btnNetworkSettingsListIndex,btnNetworkSettingsListCurrent);
	}
	
	/// <summary>
	/// Credits panel. On iOS the credit lines are drawn without web addresses, and the "For more
	/// info" row is left out. OK, joystick A or joystick B closes the panel by clearing
	/// drawingCredits.
	/// </summary>
	void DrawCredits(){
		
		bool isIOS = ctgGlobalVariables.IsIOS();

        ctgUIHelper.BlackOut(0.5f);		
		float ww= 940*xScale;
		float hh=  940*yScale;
		Texture2D tex = ctgUIHelper.roundRectGrid;
		Color c = ctgUIHelper.colorBlue;
		GUIStyle style = ctgUIHelper.normalTextCentered;
		GUIStyle style2= ctgUIHelper.normalTextCentered;

	    Color oc = ctgUIHelper.colorBlue; oc.a=0.8f;
		Rect r = new Rect((Screen.width/2)-(ww/2),(Screen.height/2)-(hh/2),ww,hh);
		GUI.color=oc;
		// ScaleToFit keeps the background texture's aspect ratio inside r instead of stretching
		// it.
		GUI.DrawTexture(r,tex,ScaleMode.ScaleToFit);
		GUI.color=Color.white;
		
	    GUILayout.BeginArea(r);
		GUILayout.Space (40*yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	    ctgUIHelper.GUILayoutLabel( "Credits" , ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

			
			GUILayout.Space(40*yScale);
			ctgUIHelper.GUILayoutLabel( "Concept, Programming and Design" , style);
			GUILayout.Space(5*yScale); 
			// Names are tinted with the panel colour. GUI.color is set back to white after each
			// group so that the next heading is drawn untinted.
			GUI.color = c;
			if (isIOS){
				ctgUIHelper.GUILayoutLabel( "Alex R. Doe" , style2);
			}
			else {
				ctgUIHelper.GUILayoutLabel( "Alex R. Doe - www.alex-doe.example" , style2);
			}
			GUI.color = Color.white;
			
			GUILayout.Space(40*yScale);
			ctgUIHelper.GUILayoutLabel( "Music" , style);
			GUILayout.Space(5*yScale); 
			GUI.color = c;
			if (isIOS){
				ctgUIHelper.GUILayoutLabel( "Sam Porter" , style2);
			}
			else {
				ctgUIHelper.GUILayoutLabel( "Sam Porter - www.music-library.example" , style2);
			}
			GUI.color = Color.white;

		
			GUILayout.Space(40*yScale);
			ctgUIHelper.GUILayoutLabel( "Special Thanks" , style);
			GUILayout.Space(5*yScale); 
			GUI.color = c;
			ctgUIHelper.GUILayoutLabel( "Ana, Ben, Cole, Dana, Eli, Finn, Gwen, Hugo" , style2);
			ctgUIHelper.GUILayoutLabel( "Ivy & Jay, Kai, Liam, Max, Nia, Omar" , style2);
			ctgUIHelper.GUILayoutLabel( "Pia, Quinn, Rex and Sol" , style2);
			ctgUIHelper.GUILayoutLabel( "Taylor Brooks (for the turret models)" , style);
			GUI.color = Color.white;


	        GUILayout.Space(40*yScale);
	        if (isIOS){
		    }
			else {
				GUILayout.BeginHorizontal();
	            GUI.color = Color.grey;
				GUILayout.FlexibleSpace();
			    ctgUIHelper.GUILayoutLabel("For more info: " , style );
			    GUILayout.Space(20*xScale);
			    GUI.color = Color.white;
			    ctgUIHelper.GUILayoutLabel("www.game-info.example" , style );
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
		
			
			
		  
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Any one of the three inputs closes the panel and plays the select sound.
		if(ctgUIHelper.GreenMediumButton("OK",r)||this.joystick.AButtonPressed()||this.joystick.BButtonPressed()) {
			PlayButtonSelect();
		    drawingCredits=false;
		}
				
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
		GUILayout.Space (40*yScale);
		
		GUILayout.EndArea();

		
	}
		
	/// <summary>
	/// Lays out the row of option buttons centred near the top of the screen. The row width is
	/// counted in button slots: 4 on desktop or 3 on mobile, plus one slot each for Controls and
	/// Feedback when they are shown. For example, with fixedWidth 200 and sp 20 on desktop, the
	/// width is 4*200 + 3*20 = 860, and adding Controls makes it 1080.
	/// </summary>
	void DrawOptionbuttons(){

		float tm=ctgUIHelper.masterTopOffset;
		// The value by is a vertical offset taken from optionTween and added to the row's y
		// position.
		float by=optionTween.Float(1,2,-100*yScale,1*0);
		
		GUIStyle style = ctgUIHelper.smallButtonOff;
		
		float ht = style.fixedHeight;
		float sp = 20 * xScale;
		float vsp= 10 * yScale;

		float wdt = style.fixedWidth*4f + (3f*sp);
		if (ctgGlobalVariables.IsMobileDevice()){
			wdt = style.fixedWidth*3f + (2f*sp);
		}
		
		if (ShowControls()){
			wdt += style.fixedWidth*1f + (1f*sp);
		}
		if (AskFeedback()){
			wdt += style.fixedWidth*1f + (1f*sp);
		}


		// On Ouya, only a centred options-menu image is drawn, and the method returns before any
		// buttons are created, so none are clickable on this path.
		if (ctgGlobal.isOuya){
			Texture2D v = ctgUIHelper.ouyaOptionsMenu;
			Rect r=new Rect(0,0,v.width*xScale,v.height*yScale);
			r.x = (Screen.width/2)-(r.width/2);
			r.y += vsp + tm + ctgUIHelper.masterMarginTop;
			GUI.DrawTexture(r,v);
			return;
		}

		Color kc = ctgUIHelper.colorBlue; kc.a=0.8f;
		GUI.color=kc;
		GUI.color=Color.white;
		
		// The row is centred horizontally. Its y position is vsp + by + tm, and masterMarginTop is
		// added on the next line.
		Rect rr = new Rect(Screen.width/2-(wdt/2),vsp+by+tm,wdt,ht);
		rr.y += ctgUIHelper.masterMarginTop;
		
		GUILayout.BeginArea(rr);
		
			GUILayout.BeginHorizontal();
			    GUILayout.FlexibleSpace();
				GUILayout.Space(sp);
			
			    // Sets drawingNetworkSettings, the flag that the OK button in DrawNetworkSettings
			    // clears.
			    if(ctgUIHelper.BlueButton("Network Setup",style,true,rr)) {
					PlayButtonPress();
				  	drawingNetworkSettings=true;
			    }		
					
				GUILayout.Space(sp);
			
		        if(ctgUIHelper.BlueButton("Options",style,true,rr)) {
		   		    PlayButtonPress();
                    options.drawOptions=true;
		        }
				
				
				if (ShowControls()){
					GUILayout.Space(sp);
					// Controls passes false where the other buttons pass true. It plays no sound
					// here and hands the click to the scene's ShipConsole.
					if(ctgUIHelper.BlueButton("Controls",style,false,rr)) {
						ShipConsole.GetSceneShipConsole().HandleClickedControls();
					}
				}


				if (AskFeedback()){
					GUILayout.Space(sp);
					if(ctgUIHelper.BlueButton("Feedback",style,false,rr)) {
						PlayButtonPress();
						options.ShowFeedback();
					}
				}
				
					   	
			    GUILayout.FlexibleSpace();
		    GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	
	
}
