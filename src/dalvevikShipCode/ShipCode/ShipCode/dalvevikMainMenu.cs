using System;
using UnityEngine;
using AssemblyCSharp;
using UnityExtender;
using SampleClassLibrary;
using UnityEngine.UI;

public partial class dalvevikMainMenu : dalvevikScene {

	void DrawNeedNewVersion(){
		float ww= 1600*xScale;
		float hh=  400*yScale;
		dalvevikUIHelper.BlackOut(0.5f);
		Rect r = new Rect((Screen.width/2)-(ww/2),(Screen.height/2)-(hh/2),ww,hh);
	    GUILayout.BeginArea(r);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	    dalvevikUIHelper.GUILayoutLabel( "There is a newer version of Quintet." , dalvevikUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(20*yScale);
		dalvevikUIHelper.GUILayoutLabel( "It is required so you can play with other players." , dalvevikUIHelper.normalTextCentered);
		
		GUILayout.Space(20*yScale);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (dalvevikUIHelper.GreenMediumButton("Go", r)||joystick.AButtonPressed()||joystick.BButtonPressed()){
            Application.OpenURL(version.GetNewVersionURL());
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
		GUILayout.EndArea();
		
	}
	
	void SetCurrentServer(int i){
		PlayButtonPress();
	    dalvevikNet.SetCurrentServer(i);	
		timeOffLineLeft=0;
	    menuIndex=0;
		Logout();	
	}
	
	
		
	void DrawNetworkSettings(){

		// sanity check	
	    if (btnNetworkSettingsListIndex>=btnNetworkSettingsListCurrent.Length) {			
			btnNetworkSettingsListIndex=btnNetworkSettingsListCurrent.Length-1;
		}
		
						
		bool wasSelected=false;

        dalvevikUIHelper.BlackOut(0.5f);
		float ww= 1100*xScale;
		float hh= 1100*yScale;
		Texture2D tex = dalvevikUIHelper.roundRectGrid;
		Color c = dalvevikUIHelper.colorBlue;
		GUIStyle style = dalvevikUIHelper.normalTextCentered;
		GUIStyle style2= dalvevikUIHelper.normalTextCentered;

	    Color oc = dalvevikUIHelper.colorBlue; oc.a=0.8f;
		Rect r = new Rect((Screen.width/2)-(ww/2),(Screen.height/2)-(hh/2),ww,hh);
		GUI.color=oc;
		GUI.DrawTexture(r,tex);
		GUI.color=Color.white;
	    GUILayout.BeginArea(r);
		GUILayout.Space (40*yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	    dalvevikUIHelper.GUILayoutLabel( "Network Setup" , dalvevikUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		float lssh = 80*xScale;
		float lssv = 80*yScale;
		
		GUILayout.Space (lssv);
		GUILayout.BeginHorizontal();
		    GUILayout.Space(lssh);
		    GUILayout.BeginVertical();
			    dalvevikUIHelper.GUILayoutLabel( "Offline" , dalvevikUIHelper.normalText );
			    GUILayout.Space(5*yScale); 
			    GUI.color = new Color(0.5f,0.5f,0.5f,1);
			    dalvevikUIHelper.GUILayoutLabel( "Just you. Absolutely no networking." , dalvevikUIHelper.smallText );
			    GUI.color = Color.white;
			GUILayout.EndVertical();
		
			GUILayout.FlexibleSpace();
		
		    GUILayout.BeginVertical();
		        wasSelected=false;
		        if (btnNetworkSettingsListCurrent[btnNetworkSettingsListIndex]=="btnNetworkSetupOffline"){
					if (this.joystick.AButtonPressed()){
						
						wasSelected=true;
					}
				}
			    if(dalvevikNet.networkSystem==dalvevikNetworkController.NetworkSystem.Offline) {
					GUI.SetNextControlName("btnNetworkSetupOffline");
		            if(dalvevikUIHelper.BlueSmallButtonOn("Switch")||wasSelected) {
					    dalvevikNet.SetNetworkSystem(dalvevikNetworkController.NetworkSystem.Offline);
					    timeOffLineLeft=0;
	                    menuIndex=0;
		                Logout();
		            }
		        }
		        else {
					GUI.SetNextControlName("btnNetworkSetupOffline");
		            if(dalvevikUIHelper.BlueSmallButtonOff("Switch")||wasSelected) {
						PlayButtonPress();
					    dalvevikNet.SetNetworkSystem(dalvevikNetworkController.NetworkSystem.Offline);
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
			    dalvevikUIHelper.GUILayoutLabel( "Internet" , dalvevikUIHelper.normalText );
			    GUILayout.Space(5*yScale); 
			    GUI.color = new Color(0.5f,0.5f,0.5f,1);
			    dalvevikUIHelper.GUILayoutLabel( "Play with everyone everywhere!" , dalvevikUIHelper.smallText );
			    GUI.color = Color.white;
			GUILayout.EndVertical();
		
			GUILayout.FlexibleSpace();
		
		    GUILayout.BeginVertical();
		        wasSelected=false;
		        if (btnNetworkSettingsListCurrent[btnNetworkSettingsListIndex]=="btnNetworkSetupInternet"){
					if (this.joystick.AButtonPressed()){						
						wasSelected=true;
					}
				}
			    if(dalvevikNet.networkSystem==dalvevikNetworkController.NetworkSystem.Internet) {
					GUI.SetNextControlName("btnNetworkSetupInternet");
		            if(dalvevikUIHelper.BlueSmallButtonOn("Switch")||wasSelected) {
					    dalvevikNet.SetNetworkSystem(dalvevikNetworkController.NetworkSystem.Internet);
					    timeOffLineLeft=0;
	                    menuIndex=0;
		                Logout();
		            }
		        }
		        else {
					GUI.SetNextControlName("btnNetworkSetupInternet");
		            if(dalvevikUIHelper.BlueSmallButtonOff("Switch")||wasSelected) {
						PlayButtonPress();
					    dalvevikNet.SetNetworkSystem(dalvevikNetworkController.NetworkSystem.Internet);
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
		    for(int i=0;i<dalvevikNetworkController.serverArray.Length;i++){
			    if(i>0) {
				    GUILayout.Space(10*xScale);
			    }
			    if (i==dalvevikNet.currentServer){
					dalvevikUIHelper.GreenButton( dalvevikNetworkController.serverArrayNames[i], dalvevikUIHelper.superSmallButtonOnWide,true , r);
			    }
			    else {
				    if(dalvevikUIHelper.GreenButton( dalvevikNetworkController.serverArrayNames[i], dalvevikUIHelper.superSmallButtonOffWide,true , r)) {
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
		if (btnNetworkSettingsListCurrent[btnNetworkSettingsListIndex]=="btnNetworkSetupOK"){
			if (this.joystick.AButtonPressed()){				
				wasSelected=true;
			}
		}
		GUI.SetNextControlName("btnNetworkSetupOK");
		if(dalvevikUIHelper.GreenMediumButton("OK",r)||wasSelected) {
			PlayButtonSelect();
	        menuIndex=0;
		    drawingNetworkSettings=false;
		    PlayerPrefs.SetString("lanServer"  , dalvevikNet.lanServer.Trim());
		}	
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();


		
		GUILayout.Space (40*yScale);
		
		GUILayout.EndArea();
		
		btnNetworkSettingsListIndex=dalvevikUIHelper.HandleJoystick(btnNetworkSettingsListIndex,btnNetworkSettingsListCurrent);
	}
	
	void DrawCredits(){
		
		bool isIOS = dalvevikGlobalVariables.IsIOS();

        dalvevikUIHelper.BlackOut(0.5f);		
		float ww= 940*xScale;
		float hh=  940*yScale;
		Texture2D tex = dalvevikUIHelper.roundRectGrid;
		Color c = dalvevikUIHelper.colorBlue;
		GUIStyle style = dalvevikUIHelper.normalTextCentered;
		GUIStyle style2= dalvevikUIHelper.normalTextCentered;

	    Color oc = dalvevikUIHelper.colorBlue; oc.a=0.8f;
		Rect r = new Rect((Screen.width/2)-(ww/2),(Screen.height/2)-(hh/2),ww,hh);
		GUI.color=oc;
		GUI.DrawTexture(r,tex,ScaleMode.ScaleToFit);
		GUI.color=Color.white;
		
	    GUILayout.BeginArea(r);
		GUILayout.Space (40*yScale);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
	    dalvevikUIHelper.GUILayoutLabel( "Credits" , dalvevikUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

			
			GUILayout.Space(40*yScale);
			dalvevikUIHelper.GUILayoutLabel( "Concept, Programming and Design" , style);
			GUILayout.Space(5*yScale); 
			GUI.color = c;
			if (isIOS){
				dalvevikUIHelper.GUILayoutLabel( "Alex R. Doe" , style2);
			}
			else {
				dalvevikUIHelper.GUILayoutLabel( "Alex R. Doe - www.alex-doe.example" , style2);
			}
			GUI.color = Color.white;
			
			GUILayout.Space(40*yScale);
			dalvevikUIHelper.GUILayoutLabel( "Music" , style);
			GUILayout.Space(5*yScale); 
			GUI.color = c;
			if (isIOS){
				dalvevikUIHelper.GUILayoutLabel( "Sam Porter" , style2);
			}
			else {
				dalvevikUIHelper.GUILayoutLabel( "Sam Porter - www.music-library.example" , style2);
			}
			GUI.color = Color.white;

		
			GUILayout.Space(40*yScale);
			dalvevikUIHelper.GUILayoutLabel( "Special Thanks" , style);
			GUILayout.Space(5*yScale); 
			GUI.color = c;
			dalvevikUIHelper.GUILayoutLabel( "Ana, Ben, Cole, Dana, Eli, Finn, Gwen, Hugo" , style2);
			dalvevikUIHelper.GUILayoutLabel( "Ivy & Jay, Kai, Liam, Max, Nia, Omar" , style2);
			dalvevikUIHelper.GUILayoutLabel( "Pia, Quinn, Rex and Sol" , style2);
			dalvevikUIHelper.GUILayoutLabel( "Taylor Brooks (for the turret models)" , style);
			GUI.color = Color.white;


	        GUILayout.Space(40*yScale);
	        if (isIOS){
		    }
			else {
				GUILayout.BeginHorizontal();
	            GUI.color = Color.grey;
				GUILayout.FlexibleSpace();
			    dalvevikUIHelper.GUILayoutLabel("For more info: " , style );
			    GUILayout.Space(20*xScale);
			    GUI.color = Color.white;
			    dalvevikUIHelper.GUILayoutLabel("www.game-info.example" , style );
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
		
			
			
		  
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(dalvevikUIHelper.GreenMediumButton("OK",r)||this.joystick.AButtonPressed()||this.joystick.BButtonPressed()) {
			PlayButtonSelect();
		    drawingCredits=false;
		}
				
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
		GUILayout.Space (40*yScale);
		
		GUILayout.EndArea();

		
	}
		
	void DrawOptionbuttons(){

		float tm=dalvevikUIHelper.masterTopOffset;
		float by=optionTween.Float(1,2,-100*yScale,1*0);
		
		GUIStyle style = dalvevikUIHelper.smallButtonOff;
		
		float ht = style.fixedHeight;
		float sp = 20 * xScale;
		float vsp= 10 * yScale;

		float wdt = style.fixedWidth*4f + (3f*sp);
		if (dalvevikGlobalVariables.IsMobileDevice()){
			wdt = style.fixedWidth*3f + (2f*sp);
		}
		
		if (ShowControls()){
			wdt += style.fixedWidth*1f + (1f*sp);
		}
		if (AskFeedback()){
			wdt += style.fixedWidth*1f + (1f*sp);
		}


		if (dalvevikGlobal.isOuya){
			Texture2D v = dalvevikUIHelper.ouyaOptionsMenu;
			Rect r=new Rect(0,0,v.width*xScale,v.height*yScale);
			r.x = (Screen.width/2)-(r.width/2);
			r.y += vsp + tm + dalvevikUIHelper.masterMarginTop;
			GUI.DrawTexture(r,v);
			return;
		}

		Color kc = dalvevikUIHelper.colorBlue; kc.a=0.8f;
		GUI.color=kc;
		GUI.color=Color.white;
		
		Rect rr = new Rect(Screen.width/2-(wdt/2),vsp+by+tm,wdt,ht);
		rr.y += dalvevikUIHelper.masterMarginTop;
		
		GUILayout.BeginArea(rr);
		
			GUILayout.BeginHorizontal();
			    GUILayout.FlexibleSpace();
				GUILayout.Space(sp);
			
			    if(dalvevikUIHelper.BlueButton("Network Setup",style,true,rr)) {
					PlayButtonPress();
				  	drawingNetworkSettings=true;
			    }		
					
				GUILayout.Space(sp);
			
		        if(dalvevikUIHelper.BlueButton("Options",style,true,rr)) {
		   		    PlayButtonPress();
                    options.drawOptions=true;
		        }
				
				
				if (ShowControls()){
					GUILayout.Space(sp);
					if(dalvevikUIHelper.BlueButton("Controls",style,false,rr)) {
						ShipConsole.GetSceneShipConsole().HandleClickedControls();
					}
				}


				if (AskFeedback()){
					GUILayout.Space(sp);
					if(dalvevikUIHelper.BlueButton("Feedback",style,false,rr)) {
						PlayButtonPress();
						options.ShowFeedback();
					}
				}
				
					   	
			    GUILayout.FlexibleSpace();
		    GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	
	
}
