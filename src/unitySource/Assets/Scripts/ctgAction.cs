/*
 * Runs scripted game actions on the scene controller object. Action scripts are JSON command lists
 * looked up by id: first in the defaults loaded from the json/default-actions resource, then in
 * the current game type's action list, which overrides them. ParseAction normalizes and parses the
 * text, and RunActionCommands then steps through the commands in a coroutine. It waits on "pause"
 * commands and hands every other command to ParseCommand, which spawns objects, builds fleets,
 * shows text, scores, steers AI, despawns, or reads and tests shared variables, and which may call
 * back into ParseAction. A second, pipe-delimited line format is run one line per frame by
 * ParseEventScript and ProcessEventScriptLine, and can repeat events through EventIterator;
 * Initialize has to run first because it fills the controller references all of these use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// Component looked up on the scene controller GameObject by GetSceneActionController; it caches
/// the other scene controllers and starts the action and event coroutines on itself.
/// </summary>
public class ctgAction : MonoBehaviour{

	/// <summary>
	/// Scene controllers resolved in Initialize; they stay null until Initialize runs.
	/// </summary>
	private ctgNetworkController ctgNet;
	private ctgGlobalVariables ctgGlobal;
	private ctgChat chat;
	private ctgOptions options;
	private ctgGameService gs;
	private ctgClientController clientController;

	bool initialized = false;

	/// <summary>
	/// Maps action id to raw script text from the default-actions resource; ParseAction reads it
	/// before the game type's list, so a game-type action with the same id replaces the default.
	/// </summary>
	Dictionary<string, string> defaultActionList;

	// Use this for initialization
	void Start () {
		if(!initialized){
			Initialize();
		}
	}
	void Initialize () {
		// Each controller is fetched once here and reused by every parse and command method below.
		ctgNet = ctgNetworkController.GetSceneNetworkController();
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		options = ctgOptions.GetSceneOptions();
		chat = ctgChat.GetSceneChat();
		gs = ctgGameService.GetSceneGameService();
		clientController = ctgClientController.GetSceneClientController();

		defaultActionList = new Dictionary<string, string>();

		// The cast and the .text read assume the resource exists and is a TextAsset.
		TextAsset textAsset = (TextAsset)Resources.Load("json/default-actions");
		Dictionary<string,object> defaultActionListJson = ctgGlobalVariables.GetDictionaryFromJson(textAsset.text);

		// Expects a top-level "actions" array whose entries carry "id" and "script" strings; with
		// no such array the default list stays empty.
		List<object> actionArray = ctgGameType.GetList(defaultActionListJson, "actions");
		if(actionArray != null){
			for(int i = 0; i < actionArray.Count; i++){
				Dictionary<string, object> actionObject = ctgGlobalVariables.GetDictionaryFromJsonObject(actionArray[i]);
				string actionId = ctgGameType.GetString(actionObject, "id");
				string actionText = ctgGameType.GetString(actionObject, "script");

				if(actionId == string.Empty){
					continue; //skip stuff without id;
				}

				// With duplicate ids the later entry wins, e.g. two entries with id "x" leave the
				// second entry's script.
				if(defaultActionList.ContainsKey(actionId)){
					defaultActionList[actionId] = actionText;
				}else{
					defaultActionList.Add(actionId, actionText);
				}
			}
		}

	}

	/// <summary>
	/// StopAllCoroutines stops every coroutine started on this component: running command lists,
	/// event scripts and event iterations. A pause in progress never resumes.
	/// </summary>
	public void StopAllActions(){
		ctgServer.Logger.Log(GetType().ToString(), "StopAllActions");
		StopAllCoroutines();
	}

	/// <summary>
	/// Returns null when there is no scene controller object, and also when that object has no
	/// ctgAction component.
	/// </summary>
	public static ctgAction GetSceneActionController(){
		GameObject current = ctgSceneController.GetSceneControllerGameObject();
		if(current == null){
			return null;
		}

		ctgAction currentActionController = current.GetComponent<ctgAction>();
		return currentActionController;
	}

	/// <summary>
	/// Runs an action for the player's current map location. When the game type has no map the
	/// location stays null, so location-bound commands such as Owner- spawns are skipped and the
	/// command list is not tied to a location.
	/// </summary>
	public void ParseActionAtCurrentLocation(string actionid){
		ctgGameType currentGameType = ctgGlobal.GetGameType();

		ctgLocation currentLocation = null;
		if(currentGameType.useMap && currentGameType.map != null){
			string cCoords = ctgGlobal.currentCoords;
			currentLocation = currentGameType.map.FindLocation(cCoords);
		}
		ParseAction(actionid, currentGameType, currentLocation);
	}


	/// <summary>
	/// Shorthand that both parses and runs the action.
	/// </summary>
	public void ParseAction(string actionid, ctgGameType currentGameType, ctgLocation currentLocation){
		ParseAction(actionid, currentGameType, currentLocation, false);
	}

	/// <summary>
	/// With parseOnly true the room check is skipped and nothing runs; the call only tests whether
	/// the script parses into a non-empty command list. Otherwise the commands start as a coroutine
	/// and this method returns before they finish.
	/// </summary>
	public void ParseAction(string actionid, ctgGameType currentGameType, ctgLocation currentLocation, bool parseOnly ){
		if(!parseOnly){
			if(!ctgNet.InRoom()){
				//not in lobby anymore. How did we get here?
				return;
			}
		}

		// The literal string "null" counts as no action.
		if(actionid == null || actionid == "" || actionid == "null"){
			return;
		}

		if(currentGameType == null){
			return;
		}

		if(currentGameType.actionList == null){
			return;
		}

		// An empty game-type action list stops here even when the default list has the id, so
		// defaults run only for game types that define at least one action.
		if(currentGameType.actionList.Count <= 0){
			return;
		}

		string currentAction = string.Empty;

		if(defaultActionList != null){
			if(defaultActionList.ContainsKey(actionid)){
				currentAction = defaultActionList[actionid];
			}
		}

		// This lookup comes after the default lookup, so the game type's script overrides a
		// default with the same id.
		if(currentGameType.actionList.ContainsKey(actionid)){
			currentAction = currentGameType.actionList[actionid];
		}

		if(currentAction == null || currentAction == ""){
			ctgServer.Logger.Log(GetType().ToString(), "Action not found: " + actionid);
			return;
		}else{
			ctgServer.Logger.Log(GetType().ToString(), "ParseAction: " + actionid);

		}

		//scripts are different from event scripts.

		if(!currentAction.StartsWith("[")){
			// Wrapping makes a bare object or comma-separated objects parse as a JSON array, e.g.
			// {"command":"pause"} becomes [{"command":"pause"}].
			currentAction = "[" + currentAction + "]";
		}

		//this is a JSON list and we need to make a couple of changes to make it work.
		currentAction = currentAction.Replace("\r\n\r\n", "\r\n"); //if there is a double cr or lf then we need to fix it.

		// These three replacements join objects written on separate lines or back to back ("}
		// \r\n{", "}\r\n{" or "}{" become "},{"), so scripts may leave out the commas between
		// commands. The blank-line collapse above lets objects separated by a single blank line
		// match the first two patterns.
		currentAction = currentAction.Replace("} \r\n{", "},{");
		currentAction = currentAction.Replace("}\r\n{", "},{");
		currentAction = currentAction.Replace("}{", "},{");

		// Adds the leading zero that JSON requires on numbers written right after a colon, e.g.
		// "time":.5 becomes "time":0.5; a space after the colon prevents the match.
		currentAction = currentAction.Replace("\":.", "\":0.");


		List<object> commands = null;
		// A parse failure of any kind is swallowed and the action does nothing.
		try{
			commands = ctgGlobalVariables.GetListFromJson(currentAction);
		}catch{
			//something went wrong with converting the script into an object
			return;
		};

		if(commands == null){
			//nothing to do
			return;
		}

		if(commands.Count <= 0){
			//we're done
			return;
		}

		// In parseOnly mode, reaching this point means the script parsed into at least one
		// command.
		if(parseOnly){
			return; //don't run after first error
		}

		// The commands run over later frames, so callers cannot rely on their effects when
		// ParseAction returns.
		StartCoroutine(RunActionCommands(actionid, commands, currentGameType, currentLocation));

	}


	/// <summary>
	/// Executes the commands in order. Before each one it stops if the room was left, or, when
	/// started for a location, if the player's current coordinates no longer match it. A move
	/// during a pause therefore ends the script before the next command.
	/// </summary>
	IEnumerator RunActionCommands(string actionid, List<object> commands, ctgGameType currentGameType, ctgLocation currentLocation){
		ctgServer.Logger.Log(GetType().ToString(), "RunActionCommands: " + actionid);

		for(int i = 0; i < commands.Count; i++){
			ctgServer.Logger.Log(GetType().ToString(), actionid + " line " + i);
			if(!ctgNet.InRoom()){
				//not in lobby anymore. How did we get here?
				break;
			}

			if(currentLocation != null){
				if(ctgGlobal.currentCoords != currentLocation.coords){
					break;
				}
			}

			// A null result skips the entry without running anything, but the frame yield below
			// still happens.
			Dictionary<string, object> currentCommand = ctgGlobalVariables.GetDictionaryFromJsonObject(commands[i]);

			if(currentCommand != null){

				// Command names are compared in lower case, so "Pause" and "PAUSE" both match.
				string command = ctgGameType.GetString(currentCommand, "command").ToLower();
				if(command == "pause"){
					ctgServer.Logger.Log(GetType().ToString(), "ParseCommand: " + command);

					float time = ctgGameType.GetFloat(currentCommand, "time"); //default
					// Only min and max are clamped, to 0..3600 seconds; the plain time value is
					// used as given.
					float min = Mathf.Clamp(ctgGameType.GetFloat(currentCommand, "min"), 0f, 3600);
					float max = Mathf.Clamp(ctgGameType.GetFloat(currentCommand, "max"), 0f, 3600);

					if(min > max){
						//flip these values
						float minTemp = min;
						min = max;
						max = minTemp;
					}

					// Any nonzero bound replaces time with a random float. Float Random.Range
					// includes both ends, so min 5 and max 10 waits between 5 and 11 seconds,
					// while both 0 keeps the fixed time.
					if(min != 0 || max != 0){
						//override time with a random value
						time = Random.Range (min, max + 1);
					}
					yield return new WaitForSeconds(time);
				}else{
					ParseCommand(currentCommand, currentGameType, currentLocation);
				}
				ctgServer.Logger.Log(GetType().ToString(), "ParseCommand Complete: " + command);

			}

			// Yields after every command, so a long list is spread over frames and the room and
			// location checks run again each time.
			yield return null;

		}
	}

	/// <summary>
	/// Replaces %COORDS% with the location's coordinate name and %OWNER% with its race; with no
	/// location the text comes back unchanged, placeholders included.
	/// </summary>
	string ParseVars(string s, ctgLocation currentLocation){
		if(currentLocation == null){return s;}
		
		string coordLocName = ctgGameType.CoordsName(currentLocation.coords);
		return s.Replace("%COORDS%", coordLocName).Replace("%OWNER%", currentLocation.race);
	}

	/// <summary>
	/// Executes one non-pause command. Common fields are read up front whether or not the command
	/// uses them, and absent strings are compared against string.Empty. A count of zero or an
	/// absent count becomes 1.
	/// </summary>
	void ParseCommand(Dictionary<string, object> currentCommand, ctgGameType currentGameType, ctgLocation currentLocation){
		//defaults
		string command = ctgGameType.GetString(currentCommand, "command").ToLower();
		ctgServer.Logger.Log(GetType().ToString(), "ParseCommand: " + command);

		// The local player's ship type; its part before the first hyphen drives the Friend and
		// Enemy colour choices below.
		string targetedShipType = ctgGlobal.Get("shipType");

		string resource = ctgGameType.GetString(currentCommand, "resource");
		string name = ctgGameType.GetString(currentCommand, "name");
		string text = ctgGameType.GetString(currentCommand, "text");
		string v = ctgGameType.GetString(currentCommand, "value");
		string pos = ctgGameType.GetString(currentCommand, "position");
		string rot = ctgGameType.GetString(currentCommand, "rotation");

		string action = ctgGameType.GetString(currentCommand, "action");
		string group = ctgGameType.GetString(currentCommand, "group").ToLower();
		string status = ctgGameType.GetString(currentCommand, "status").ToLower();
		string style = ctgGameType.GetString(currentCommand, "style").ToLower();

		float distance = ctgGameType.GetFloat(currentCommand, "distance");
		int count = ctgGameType.GetInt(currentCommand, "count");
		if(count == 0){
			count = 1;
		}

		// spawn turns a resource name with a relative colour prefix into a concrete prefab path,
		// then sends count instantiate requests, each with its own position and name.
		if(command == "spawn"){

			if(ctgGlobalVariables.IsUnityEditor()){
				ctgServer.Logger.Log(GetType().ToString(), "resource: " + resource);
			}

			// Owner- takes the location's race, so "Owner-X" at a Red location becomes "Red-X".
			// The spawn is dropped with no location or with an empty or Neutral race.
			if(resource.StartsWith("Owner-")){
				if(currentLocation == null){
					return;
				}else{
					if(currentLocation.race == string.Empty){
						return;
					}
					if(currentLocation.race == "Neutral"){
						return;
					}
				}
				resource = resource.Replace("Owner-", currentLocation.race + "-");
			}else if(resource.StartsWith("CaptureOwner-")){
				if(currentLocation == null){
					return;
				}else{
					// CaptureOwner- uses the capturing faction's colour when GetOwnerFaction
					// returns 0 or more, using that value as an index into teamNameList. A
					// negative result falls back to the location's race.
					int factionid = ctgLocation.GetOwnerFaction(currentGameType, currentLocation, clientController);
					if(factionid < 0){
						resource = resource.Replace("CaptureOwner-", currentLocation.race + "-");
					}else{
						string factionName = currentGameType.teamNameList[factionid];
						resource = resource.Replace("CaptureOwner-", ctgMap.ColorNameForRace(factionName) + "-");
					}
				}
			}else if(resource.StartsWith("Friend-")){
				// Friend- copies the ship type up to the first hyphen, so a ship type "Blue-X"
				// turns "Friend-Y" into "Blue-Y".
				string[] st = targetedShipType.Split('-');
				resource = resource.Replace("Friend-", st[0] + "-");
			}else if(resource.StartsWith("Enemy-")){
				// Enemy- pairs Yellow with Red and Green with Blue, and maps Hive to White. Any
				// other ship type, White included, maps to Hive.
				if(targetedShipType.StartsWith("Yellow-")){
					resource = resource.Replace("Enemy-", "Red-");
				}else if(targetedShipType.StartsWith("Red-")){
					resource = resource.Replace("Enemy-", "Yellow-");
				}else if(targetedShipType.StartsWith("Green-")){
					resource = resource.Replace("Enemy-", "Blue-");
				}else if(targetedShipType.StartsWith("Blue-")){
					resource = resource.Replace("Enemy-", "Green-");
				}else if(targetedShipType.StartsWith("Hive-")){
					resource = resource.Replace("Enemy-", "White-");
				}else{
					resource = resource.Replace("Enemy-", "Hive-");
				}
			}else if(resource.StartsWith("OwnerEnemy-")){
				// OwnerEnemy- applies the same pairing to the location's race instead of the
				// player's ship, with both Hive and Alien mapping to White. Like Owner-, it needs
				// a non-empty, non-Neutral race.
				if(currentLocation == null){
					return;
				}else{
					if(currentLocation.race == string.Empty){
						return;
					}
					if(currentLocation.race == "Neutral"){
						return;
					}
				}

				if(ctgGlobalVariables.IsUnityEditor()){
					ctgServer.Logger.Log(GetType().ToString(), "currentLocation.race: " + currentLocation.race);
				}

				if(currentLocation.race == "White"){
					resource = resource.Replace("OwnerEnemy-", "Hive-");
				}else if(currentLocation.race == "Yellow"){
					resource = resource.Replace("OwnerEnemy-", "Red-");
				}else if(currentLocation.race == "Red"){
					resource = resource.Replace("OwnerEnemy-", "Yellow-");
				}else if(currentLocation.race == "Green"){
					resource = resource.Replace("OwnerEnemy-", "Blue-");
				}else if(currentLocation.race == "Blue"){
					resource = resource.Replace("OwnerEnemy-", "Green-");
				}else if(currentLocation.race == "Hive" || currentLocation.race == "Alien"){
					resource = resource.Replace("OwnerEnemy-", "White-");
				}else{
					resource = resource.Replace("OwnerEnemy-", "Hive-");
				}

			}

			//fix these in the ID instead of the prefab title
			if(resource.StartsWith("White-")){
				resource = resource.Replace("White-", "Ship-");
 			}
			if(resource.StartsWith("Hive-")){
				resource = resource.Replace("Hive-", "Alien-");
 			}
			//Alien-Mothership is the only one with Seeker now

			if(resource.EndsWith("-Seeker")){
				resource = resource.Replace("-Seeker", "-Thing-Seeker");
			}

			if(resource == "Alien-Outpost" || resource == "Alien-Station"){
				resource = "Alien-Mothership";
			}
			if(resource == "Transport"){
				resource = "TransportShip";
			}
			if(resource == "Alien-Torpedo"){
				resource = "AlienBomb";
			}

			// A name without a slash gets the folder from ResourceFolder prepended; a name that
			// already contains a folder is used as is.
			if(!resource.Contains("/")){
				resource = ctgGlobalVariables.ResourceFolder(resource) + resource;
			}

			for(int i = 0; i < count; i++){

				// With neither a distance nor a position, the distance becomes 10000 for this and
				// all later iterations. An explicit position replaces the distance-based one, and
				// the rotation defaults to identity.
				if(distance <= 0 && pos == string.Empty){
					distance = 10000;
				}
				Vector3 myPosition = ctgGameType.PosByDistance(distance);
 				if(pos != string.Empty){
					myPosition = ctgGameType.ParsePosition(pos, true);
 				}
 				Quaternion myRotation = Quaternion.identity;
				if(rot != string.Empty){
					myRotation = ctgGameType.ParseRotation(rot, true);
 				}

				string typeCode = ctgGameType.GetTypeCode(resource);

				string objectName = name;
				// An empty or "AUTO" name is built from the resource's race, its type code and an
				// integer from 100 to 998, since integer Random.Range excludes the upper bound.
				if(objectName == string.Empty || objectName.ToUpper() == "AUTO"){
					objectName = ctgGlobalVariables.ColorToRace(resource) + "-" + typeCode + Random.Range(100, 999).ToString();
				}

				//override that dumb thing that has a folder name
				objectName = objectName.Replace("Environment/", string.Empty);

				//encode what we've created
				string n = ctgGameType.GetString(currentCommand, "namecolor");

				// A case-insensitive "spacestation" is normalised to the SpaceStation tag. An
				// empty value defaults to the good-guy tags plus AIEnemy and AIAlly, joined by
				// pipes.
				string findbytag = ctgGameType.GetString(currentCommand, "findbytag");
				if(findbytag.ToLower() == "spacestation"){
					findbytag = "SpaceStation";
				}
				if(findbytag == string.Empty){
					findbytag = ctgAI.allTheGoodGuys + "|AIEnemy|AIAlly";
				}

				string behavior = "Default";
				string b = ctgGameType.GetString(currentCommand, "behavior");
				if(b != string.Empty){
					behavior = b;
				}

				string targetname = ctgGameType.GetString(currentCommand, "targetname");
				string deathaction = ctgGameType.GetString(currentCommand, "deathaction");
				string groupdeathaction = ctgGameType.GetString(currentCommand, "groupdeathaction");
				string despawnaction = ctgGameType.GetString(currentCommand, "despawnaction");
				string useaction = ctgGameType.GetString(currentCommand, "useaction");
				string customaction = ctgGameType.GetString(currentCommand, "customaction");
				string waypointaction = ctgGameType.GetString(currentCommand, "waypointaction");
				string waypointlist = ctgGameType.GetString(currentCommand, "waypointlist");

				// The spawn settings travel with the instantiate request as one JSON object
				// string. Every field is written even when empty, and each value is escaped by
				// EncodeJSON.
				string encodedUTF8 = "{ ";
				encodedUTF8 += "\"objectName\":\"" + ctgGameType.EncodeJSON(objectName) + "\", ";
				encodedUTF8 += "\"namecolor\":\"" + ctgGameType.EncodeJSON(n) + "\", ";
				encodedUTF8 += "\"findByTag\":\"" + ctgGameType.EncodeJSON(findbytag) + "\", ";
				encodedUTF8 += "\"aiBehavior\":\"" + ctgGameType.EncodeJSON(behavior) + "\", ";
				encodedUTF8 += "\"targetname\":\"" + ctgGameType.EncodeJSON(targetname) + "\", ";
				encodedUTF8 += "\"deathaction\":\"" + ctgGameType.EncodeJSON(deathaction) + "\", ";
				encodedUTF8 += "\"groupdeathaction\":\"" + ctgGameType.EncodeJSON(groupdeathaction) + "\", ";
				encodedUTF8 += "\"despawnaction\":\"" + ctgGameType.EncodeJSON(despawnaction) + "\", ";
				encodedUTF8 += "\"useaction\":\"" + ctgGameType.EncodeJSON(useaction) + "\", ";
				encodedUTF8 += "\"customaction\":\"" + ctgGameType.EncodeJSON(customaction) + "\", ";
				encodedUTF8 += "\"waypointaction\":\"" + ctgGameType.EncodeJSON(waypointaction) + "\", ";
				encodedUTF8 += "\"waypointlist\":\"" + ctgGameType.EncodeJSON(waypointlist) + "\", ";
				encodedUTF8 += "\"group\":\"" + ctgGameType.EncodeJSON(group) + "\" ";
				encodedUTF8 += " }";

				// One request goes out per iteration; nothing here waits for the object to appear.
				ctgNet.RequestNetworkInstantiate(resource, encodedUTF8, myPosition, myRotation);
			}

			}else if(command == "fleet"){

				// fleet lowers the prefix and strips its hyphens, then resolves owner,
				// captureowner, friend and enemy like spawn does. Unlike spawn, it maps ship to
				// white and hive to alien, and finally capitalises the first letter.
				string prefix = ctgGameType.GetString(currentCommand, "prefix");
				prefix = prefix.ToLower().Replace("-", string.Empty);

				if(prefix.StartsWith("owner")){
					if(currentLocation == null){
						return;
					}else{
						if(currentLocation.race == string.Empty){
							return;
						}
						if(currentLocation.race == "Neutral"){
							return;
						}
					}
					prefix = prefix.Replace("owner", currentLocation.race.ToLower());
				}else if(prefix.StartsWith("captureowner")){
					if(currentLocation == null){
						return;
					}else{
						int factionid = ctgLocation.GetOwnerFaction(currentGameType, currentLocation, clientController);
						if(factionid < 0){
							prefix = prefix.Replace("captureowner", currentLocation.race);
						}else{
							string factionName = currentGameType.teamNameList[factionid];
							prefix = prefix.Replace("captureowner", ctgMap.ColorNameForRace(factionName));
						}
					}
				}else if(prefix.StartsWith("friend")){
					string[] st = targetedShipType.Split('-');
					prefix = prefix.Replace("friend", st[0].ToLower());
				}else if(prefix.StartsWith("enemy")){
					if(targetedShipType.StartsWith("Yellow-")){
						prefix = prefix.Replace("enemy", "red");
					}else if(targetedShipType.StartsWith("Red-")){
						prefix = prefix.Replace("enemy", "yellow");
					}else if(targetedShipType.StartsWith("Green-")){
						prefix = prefix.Replace("enemy", "blue");
					}else if(targetedShipType.StartsWith("Blue-")){
						prefix = prefix.Replace("enemy", "green");
					}else if(targetedShipType.StartsWith("Hive-")){
						prefix = prefix.Replace("enemy", "white");
					}else{
						prefix = prefix.Replace("enemy", "hive");
					}
				}

				if(prefix == "ship"){
					prefix = "white";
				}

				if(prefix == "hive"){
					prefix = "alien";
				}
				prefix = ctgGlobalVariables.UpperCaseFirstLetter(prefix);

				// A temporary location carries the race and size into CreateLocationFleet. A size
				// such as "x-large" is lowered and stripped to "xlarge", and after capitalisation
				// the Xlarge spelling is corrected to XLarge.
				ctgLocation currentFleetLocation = new ctgLocation();
				currentFleetLocation.race = prefix;

				string fleetSize = ctgGameType.GetString(currentCommand, "size").ToLower().Replace("-", string.Empty);
				fleetSize = ctgGlobalVariables.UpperCaseFirstLetter(fleetSize);

				if(fleetSize == "Xlarge"){
					fleetSize = "XLarge";
				}

				currentFleetLocation.locationType = fleetSize;

				currentGameType.CreateLocationFleet(currentFleetLocation, group);

			}else if(command == "action"){
				//we need to find the action (only support "action0, action1, action2 ... action9 ... else"

				List<string> actionList = new List<string>();

				// action collects candidates from the "action" field and from action0 through
				// action9, then picks one with equal weight. With action, action0 and action3 set,
				// each has a one-in-three chance.
				if(action != string.Empty){
					actionList.Add(action);
				}

				for(int doCount = 0; doCount < 10; doCount ++){
					string id = "action" + doCount.ToString();
					string a = ctgGameType.GetString(currentCommand, id).Trim();
					if(a != string.Empty){
						actionList.Add(a);
					}
				}

				// This filter tests the player's ship type in lower case: prefix must match its
				// start (white meaning ship) and type must match its end. Either field left empty
				// does not filter.
				string prefix = ctgGameType.GetString(currentCommand, "prefix").ToLower().Replace("-", string.Empty);
				if(prefix == "white"){
					prefix = "ship";
				}

				string type = ctgGameType.GetString(currentCommand, "type").ToLower();

				bool isTarget = true;
				if(prefix != string.Empty && !targetedShipType.ToLower().StartsWith(prefix)){
					isTarget = false;
				}
				if(type != string.Empty && !targetedShipType.ToLower().EndsWith(type)){
					isTarget = false;
				}

				if(!isTarget){

					// When the filter fails, only "else" runs; its id is lowered and does not go
					// through ParseVars.
					string elseAction = ctgGameType.GetString(currentCommand, "else").ToLower();
					if(elseAction != string.Empty){
						ParseAction(elseAction, currentGameType, currentLocation);
					}

				}else{

					// With no candidates, action stays empty and the nested ParseAction returns on
					// the empty id.
					int aCount = actionList.Count;
					if(aCount > 0){
						int rand = Random.Range(0, aCount);
						action = actionList[rand];
					}

					ParseAction(ParseVars(action, currentLocation), currentGameType, currentLocation);
				}

			}else if(command == "text"){

				// text shows the message for time seconds, or 10 seconds when time is missing or
				// not positive.
				string who = ctgGameType.GetString(currentCommand, "who");
				float time = ctgGameType.GetFloat(currentCommand, "time");
				if(time <= 0){
					time = 10;
				}
				ctgNet.ShowText(text, who, time);

			}else if(command == "missiontext"){

				string who = ctgGameType.GetString(currentCommand, "who");
				string var0 = ctgGameType.GetString(currentCommand, "var0");
				string var1 = ctgGameType.GetString(currentCommand, "var1");
				string var2 = ctgGameType.GetString(currentCommand, "var2");

				ctgNet.MissionText(text, who, var0, var1, var2);

			}else if(command == "dialog"){

				// dialog serialises the whole command object again and sends it to the master
				// client as a dialog RPC.
				string jString = ctgServer.Json.ToJson(currentCommand);
				Debug.Log(jString);
				ctgNet.SendRPC("RPCSendJSON", ctgNetworkController.NetworkTarget.MasterClient, "dialog", jString);

			}else if(command == "score"){

				// With style "screen", the final status is recorded and the game is ended. A
				// status that is neither success nor a fail variant ends the game without changing
				// finalGameStatus. Any other style only shows a success or failure notice.
				if(style == "screen"){
					if(status == "success"){
						currentGameType.finalGameStatus = "Success";
					}else if(status == "fail" || status == "failure" || status == "failed"){
						currentGameType.finalGameStatus = "Failure";
					}
					currentGameType.SetGameOver();
				}else{
					if(status == "success"){
						ctgNet.ShowSuccess(string.Empty);
					}else if(status == "fail" || status == "failure" || status == "failed"){
						ctgNet.ShowFailure(string.Empty);
					}
				}

			}else if(command == "ai"){
				//find all my AI based on behavior and tag and run  command on them

				string behavior = ctgGameType.GetString(currentCommand, "behavior").ToLower();
				// ai matches on each object's original resource name: white and hive become ship
				// and alien, and a hyphen is appended, so "red" only matches names starting with
				// "red-".
				string prefix = ctgGameType.GetString(currentCommand, "prefix").ToLower();
				bool reset = ctgGameType.GetBool(currentCommand, "reset", false);

				if(prefix == "white"){
					prefix = "ship";
				}

				if(prefix == "hive"){
					prefix = "alien";
				}

				if(prefix != string.Empty){
					if(!prefix.EndsWith("-")){
						prefix += "-";
					}
				}

				// Works on every object tracked by the ship console; without a console the command
				// does nothing.
				ShipConsole sc = ShipConsole.GetSceneShipConsole();
				if(sc == null){
					return;
				}
				List<GameObject> currentList = sc.fullObjectList;
				foreach(GameObject go in currentList){
					if(go == null){continue;}
					ctgInterface gi = go.GetComponent<ctgInterface>();
					if(gi == null){continue;}

					if(prefix != string.Empty && gi.originalResourceName.ToLower().StartsWith(prefix) == false){
						continue;
					}

					if(group != string.Empty && gi.group != group){
						continue;
					}

					// The reset code is sent before any behaviour code, so one command can do
					// both.
					if(reset){
						ctgServer.Logger.Log(GetType().ToString(), "Telling " + gi.GetObjectName() + " to reset.");
						gi.RemoteSendData("a|c|r");
					}

					if(behavior != string.Empty){
						// warpout has its own code; other behaviours go through StateFromString,
						// and a state not listed here sends nothing.
						if(behavior.ToLower() == "warpout"){
							gi.RemoteSendData("b|f");
						}else{
							ctgAI.State newState = ctgAI.StateFromString(behavior);
							if(newState == ctgAI.State.Ignore){
								gi.RemoteSendData("a|c|i");
							}else if(newState == ctgAI.State.Creep){
								gi.RemoteSendData("a|c|f");
							}else if(newState == ctgAI.State.Attack){
								gi.RemoteSendData("a|c|a");
							}else if(newState == ctgAI.State.Wander){
								gi.RemoteSendData("a|c|w");
							}else if(newState == ctgAI.State.Idle){
								gi.RemoteSendData("a|c|d");
							}
						}
					}


				}

			}else if(command == "despawn"){
				//find all actors by prefix and despawn them all

				string prefix = ctgGameType.GetString(currentCommand, "prefix").ToLower();
				// despawn normalises the prefix the same way as ai. The name, prefix and group
				// filters must all pass, and an empty filter passes everything, so a despawn with
				// none of them set reaches every tracked object.
				if(prefix == "white"){
					prefix = "ship";
				}
				if(prefix == "hive"){
					prefix = "alien";
				}
				
				if(prefix != string.Empty){
					if(!prefix.EndsWith("-")){
						prefix += "-";
					}
				}

				ShipConsole sc = ShipConsole.GetSceneShipConsole();
				if(sc == null){
					return;
				}
				List<GameObject> currentList = sc.fullObjectList;
				foreach(GameObject go in currentList){
					if(go == null){continue;}
					ctgInterface gi = go.GetComponent<ctgInterface>();
					if(gi == null){continue;}

					if(name != string.Empty){
						string foName = gi.GetObjectName();
						if(foName != name){
							continue;
						}
					}

					if(prefix != string.Empty){
						string foOriginalResourceName = gi.originalResourceName.ToLower();
						if(foOriginalResourceName.StartsWith(prefix) == false){
							continue;
						}
					}

					if(group != string.Empty && gi.group != group){
						continue;
					}
					
					gi.RemoteSendData("a|v");
				}

			}else if(command == "var"){
				// var reads, changes or tests a shared name-value entry; it needs a name and a
				// connected client controller.
				if(name == string.Empty){return;}
				if(clientController == null){return;}
				if(!clientController.IsConnected()){
					ctgServer.Logger.Log(GetType().ToString(), "Client Not Connected");
					return;
				}

				string key;
				string coords = string.Empty;
				//special case for coords

				if(currentLocation != null){
					coords = currentLocation.coords;
				}

				string n = name.Replace("%COORDS%", ctgGameType.CoordsName(coords));

				// The key is the game type id, a pipe, and the name with %COORDS% replaced by the
				// coordinate name, so per-location variables get separate keys. With no location
				// the coordinate name is built from an empty string.
				key = currentGameType.id + "|" + n;

				string currentStringValue = clientController.GetNVPValue(key);
				int currentValue = 0;

				// A missing or non-numeric value leaves currentValue at 0, so inc on an unset
				// variable stores "1".
				bool isNum = int.TryParse(currentStringValue, out currentValue);

				string op = ctgGameType.GetString(currentCommand, "op").ToLower();

				if(op == string.Empty){
					op = "set";
				}

				bool useText = false;

				// %COORDS% and %OWNERCOUNT% are computed, read-only values. They feed the
				// comparisons below, and every write is skipped for them.
				if(name == "%COORDS%"){
					useText = true;
					currentStringValue = ctgGameType.CoordsName(coords);
					isNum = false;
					currentValue = 0;
				}else if(name == "%OWNERCOUNT%"){
					useText = true;

					int ownerFactionId = -1;
					if(currentLocation != null){
						ownerFactionId = ctgLocation.GetOwnerFaction(currentGameType, currentLocation, clientController);
					}

					// With no location, the owner faction passed to GetOwnerCount is -1.
					currentStringValue = currentGameType.GetOwnerCount(currentLocation, ownerFactionId).ToString();
					currentValue = 0;
					isNum = int.TryParse(currentStringValue, out currentValue);
				}


				if(op == "set"){
					//set var to v
					if(!useText){
						//localize
						clientController.NVPSet(key, v, 1);
					}
				}else if(op == "inc"){
					//increment
					int newInt = currentValue + 1;

					//localize
					if(!useText){
						clientController.NVPSet(key, newInt.ToString(), 1);
					}
				}else if(op == "dec"){
					int newInt = currentValue - 1;

					if(!useText){
						clientController.NVPSet(key, newInt.ToString(), 1);
					}
				}else if(op == "add"){
					// add and sub convert value with CheckInt, e.g. a stored 7 with add 3 stores
					// "10".
					int newInt = currentValue + ctgGlobalVariables.CheckInt(v);

					if(!useText){
						//localize
						clientController.NVPSet(key, newInt.ToString(), 1);
					}
				}else if(op == "sub"){
					int newInt = currentValue - ctgGlobalVariables.CheckInt(v);

					if(!useText){
						//localize
						clientController.NVPSet(key, newInt.ToString(), 1);
					}
				}else{
					// Any other op is a test: eq compares raw strings, while gt, gte, lt and lte
					// compare integers. An unknown op counts as false and runs else.
					bool conditionalProcessing = false;

					//The following (if)s are an if op then v else ctgGameType.GetString(currentCommand, "else")

					if(op == "eq"){
						if(v == currentStringValue){
							conditionalProcessing = true;
						}
					}else if(op == "gt"){
						if(currentValue > ctgGlobalVariables.CheckInt(v)){
							conditionalProcessing = true;
						}
					}else if(op == "gte"){
						if(currentValue >= ctgGlobalVariables.CheckInt(v)){
							conditionalProcessing = true;
						}
					}else if(op == "lt"){
						if(currentValue < ctgGlobalVariables.CheckInt(v)){
							conditionalProcessing = true;
						}
					}else if(op == "lte"){
						if(currentValue <= ctgGlobalVariables.CheckInt(v)){
							conditionalProcessing = true;
						}
					}

					if(!conditionalProcessing){
						// The else id is lowered before ParseVars, while the action id on the
						// success branch keeps its case.
						string elseAction = ctgGameType.GetString(currentCommand, "else").ToLower();
						if(elseAction != string.Empty){
							ParseAction(ParseVars(elseAction, currentLocation), currentGameType, currentLocation);
						}
					}else{

						if(action != string.Empty){
							ParseAction(ParseVars(action, currentLocation), currentGameType, currentLocation);
						}
					}

				}

			}



	}

	/// <summary>
	/// Runs a newline-separated event script one non-blank line per frame, after waiting one frame
	/// first. When an event is given, its own script replaces eventText, and its status tracks
	/// progress and ends as "ran".
	/// </summary>
	public IEnumerator ParseEventScript(ctgEventScript es, ctgEvent ev, string eventText, ctgInterface parentInterface, ctgInterface currentTargetInterface){

		yield return null;

		ctgServer.Logger.Log(GetType().ToString(), "ParseEventScript");

		string eventScript = eventText.Trim();
		if(ev != null){
			eventScript = ev.script.Trim();
		}

		// Splitting on \n and trimming each line handles CRLF text; blank lines are skipped
		// without costing a frame.
		string[] lines = eventScript.Split(new char[]{'\n'}, System.StringSplitOptions.RemoveEmptyEntries);

		if(lines != null){
			 for(int i = 0; i < lines.Length; i++){

				if(ev != null){
					ev.status = "running line " + (i + 1) +  " of " + lines.Length;
				}

				string currentLine = lines[i].Trim();

				if(currentLine == string.Empty){
					continue;
				}

				ProcessEventScriptLine(es, ev, currentLine, parentInterface, currentTargetInterface);
				yield return null;
			 }

			if(ev != null){
				ev.status = "ran";
			}
		}
	}

	/// <summary>
	/// Executes one pipe-delimited script line by matching its first field; lines starting with #
	/// are comments.
	/// </summary>
	public void ProcessEventScriptLine(ctgEventScript es, ctgEvent ev, string currentLine, ctgInterface parentInterface, ctgInterface currentTargetInterface){

		//return null values
		if(currentLine == string.Empty){
			return;
		}

		//comments
		if(currentLine.StartsWith("#")){
			return;
		}

		//split it up by the pipe
		string[] values = currentLine.Split('|');
		if(values == null){
			return;
		}

		if(values.Length <= 0){
			return;
		}

		if(ctgGlobalVariables.IsUnityEditor()){
			ctgServer.Logger.Log(GetType().ToString(), currentLine);
		}

		//check for single pipe command

		if(values[0] == "spawn"){
			//spawn|type|r|0,0,0|0,0,0|blue|red|name

			if(values.Length < 7){
				// spawn needs at least seven fields; the eighth, behaviour, is optional.
				chat.AddErrorMessage("Not enough parameters to spawn.");
			}else{
				ParseSpawn(currentLine, values);
			}

		}else if(values[0] == "event"){

			//event|{scripid(or this)}|eventid|timesToRun|timeBetweenEvents
			string es0 = string.Empty;
			if(values.Length > 1){
				es0 = values[1];
			}

			string eventNext = string.Empty;
			if(values.Length > 2){
				eventNext = values[2];
			}

			// By default the event runs once with no delay. "this", or a script id the game
			// service does not know, keeps the current script.
			int timesToRun = 1;
			if(values.Length > 3){
				timesToRun = ctgGlobalVariables.CheckInt(values[3]);
			}

			float timeBetweenEvents = 0;
			if(values.Length > 4){
				timeBetweenEvents = ctgGlobalVariables.CheckFloat(values[4]);
			}

			ctgEventScript es1 = es;
			if(es0 != "this"){
				if(gs.scriptList.ContainsKey(es0)){
					es1 = gs.scriptList[es0];
				}
			}

			if(es == null){
				chat.AddErrorMessage("Event Script Null");
			}else if(!es1.eventList.ContainsKey(eventNext)){
				chat.AddErrorMessage("Event not found: " + eventNext);
			}else{
				ctgEvent eventCalled = es1.eventList[eventNext];
				// Iterations run in their own coroutine, so this line returns at once and the
				// calling script moves on next frame.
				StartCoroutine(EventIterator(es1, ev, parentInterface, currentTargetInterface,  eventCalled, timesToRun, timeBetweenEvents));
			}

			//if stuck, this |eventserver| line should do it.
		}else if(values[0] == "ex"){
			//send text to me
			//we can also set variables here, this way you can do complex
			//operations and set variables in script

			if(parentInterface != null){
				// ex and targetex forward the whole line, command word included, to this object or
				// its current target; nothing is sent when that interface is null.
				parentInterface.RemoteSendData(currentLine);
			}

		}else if(values[0] == "targetex"){
			//send text to whoever I targetted

			if(currentTargetInterface != null){
				currentTargetInterface.RemoteSendData(currentLine);
			}

		}else if(values[0] == "targetmsg"){

			//send msg to whoever I targetted
			string filteredMsg = currentLine.Substring(10);
			// The Substring above drops the 10 characters of "targetmsg|", and MsgFilter then
			// turns ai shorthands into their short codes.
			filteredMsg = MsgFilter(filteredMsg);

			if(currentTargetInterface != null){
				currentTargetInterface.RemoteSendData(filteredMsg);
			}

		}else if(values[0] == "targetchat"){
			//send a %msg to whoever I targetted

			string currentTargetedShipType = ctgGlobal.Get("teamName"); //this is our ship, not someone else's
			// targetchat addresses the target's object id, or our own team name when there is no
			// target, and sends the full line.
			if(currentTargetInterface != null){
				currentTargetedShipType = currentTargetInterface.ObjectID();
			}

			ctgNet.SendMsgFromScript(currentTargetedShipType, currentLine);

		}else if(values[0] == "tagmsg"){
			//send a message to entire group
			string tagname = values[1];
			// tagmsg sends everything after "tagmsg|<tag>|" as the message. A tag such as AIEnemy5
			// limits delivery to 5 objects tagged AIEnemy; other tags, or a bare AIEnemy, allow up
			// to 9999.
			string strToFind = "tagmsg|" + tagname + "|";
			string filteredMsg = currentLine.Replace(strToFind, string.Empty);
			int numToFind = 9999;

			//values[1] = AIEnemy5 ... 5 ships?
			//split it by then number ...
			if(tagname.StartsWith("AIEnemy")){
				string repl = tagname.Replace("AIEnemy", string.Empty);
				tagname = "AIEnemy"; //replace with the string now
				if(repl != string.Empty){
					numToFind = ctgGlobalVariables.CheckInt(repl);
				}
			}

			filteredMsg = MsgFilter(filteredMsg);

			GameObject[] go = GameObject.FindGameObjectsWithTag(tagname);
			int length = go.Length;

			// A limit of 0 or less, e.g. from AIEnemy0, leaves the cap at the number of tagged
			// objects found.
			if(numToFind > 0){
				if(numToFind < length){
					length = numToFind;
				}
			}

			if(go != null){

				int doneBits = 0;
				// Only objects that have a ctgInterface count toward the limit.
				for(int i = 0; i < go.Length; i ++){
					GameObject current = go[i];
					if(current == null){continue;}

					ctgInterface gi = current.GetComponent<ctgInterface>();
					if(gi == null){continue;}

					gi.RemoteSendData(filteredMsg);

					doneBits ++;
					if(doneBits >= length){
						break;
					}
				}
			}


		}else if(values[0] == "eventserver"){
			//send the rest of the shebang
			//THIS IS THE ONLY WAY TO SEND TO MASTER CLIENT NOW! (but the master client must have it in a script somewhere to get it going)
			string tc = currentLine.Replace("eventserver|", string.Empty);
			// The line without its "eventserver|" prefix is handed to the game service's event
			// system.
			gs.SendToEventSystem(null, tc);

		}else if(values[0] == "loadhtml"){
			//htmlLayout.html

			string filename = values[1];

			// loadhtml, loadcss, loadscorehtml, loadscorecss and executescript all take the file
			// name from the second field and replace %TARGETEDSHIPNAME% with our team name first.
			string currentTargetedShipType = ctgGlobal.Get("teamName");
			filename = filename.Replace("%TARGETEDSHIPNAME%", currentTargetedShipType);

			gs.LoadHTML(filename);

		}else if(values[0] == "loadcss"){

			string filename = values[1];

			string currentTargetedShipType = ctgGlobal.Get("teamName");
			filename = filename.Replace("%TARGETEDSHIPNAME%", currentTargetedShipType);
			gs.LoadCSS(filename);

		}else if(values[0] == "loadscorehtml"){
			//htmlLayout.html
			string filename = values[1];
			
			string currentTargetedShipType = ctgGlobal.Get("teamName");
			filename = filename.Replace("%TARGETEDSHIPNAME%", currentTargetedShipType);

			gs.LoadScoreHTML(filename);

		}else if(values[0] == "loadscorecss"){
			string filename = values[1];

			string currentTargetedShipType = ctgGlobal.Get("teamName");
			filename = filename.Replace("%TARGETEDSHIPNAME%", currentTargetedShipType);
			gs.LoadScoreCSS(filename);
		}else if(values[0] == "executescript"){
			string filename = values[1];
			
			string currentTargetedShipType = ctgGlobal.Get("teamName");
			filename = filename.Replace("%TARGETEDSHIPNAME%", currentTargetedShipType);
			gs.LoadAndExecute(filename);
		}else{

			if(ctgGlobalVariables.IsUnityEditor()){
				ctgServer.Logger.Log(GetType().ToString(), "I don't understand: " + values[0]);
			}

			// Angle brackets are escaped before the unknown command word is shown in chat.
			chat.AddErrorMessage("I don't understand: " + values[0].Replace("<", "&lt;").Replace(">", "&gt;"));
		}


	}

	/// <summary>
	/// Spawns from a line of the form
	/// spawn|type|r|position|rotation|namecolor|findbytag[|behavior]. The payload is
	/// newline-separated text headed ***GMSPAWN***, carrying the original line, rather than the
	/// JSON object used by the action spawn command.
	/// </summary>
	void ParseSpawn(string currentLine, string[] values){

		//spawn|type|r|0,0,0|0,0,0|blue|red|name
		string type = values[1];

		GameObject currentPlayer = GameObject.FindGameObjectWithTag("LocalPlayer");

		//override some bits
		if(type.StartsWith("Ally-")){
			if(currentPlayer != null){
				//figure out what color
				if(currentPlayer.name.StartsWith("Ship-")){
					type = type.Replace("Ally-", "Ship-");
				}
				if(currentPlayer.name.StartsWith("Yellow-")){
					type = type.Replace("Ally-", "Yellow-");
				}
				if(currentPlayer.name.StartsWith("Red-")){
					type = type.Replace("Ally-", "Red-");
				}
				if(currentPlayer.name.StartsWith("Green-")){
					type = type.Replace("Ally-", "Green-");
				}
				if(currentPlayer.name.StartsWith("Blue-")){
					type = type.Replace("Ally-", "Blue-");
				}
			}else{
				//no local player to base an ally on
				return;
			}
		}

		// Short aliases are compared in lower case and mapped to full prefab paths.
		if(type.ToLower() == "soccerball"){
			type = "Environment/SoccerBall";
		}
		if(type.ToLower() == "superturret"){
			type = "Scenarios/Alien-SuperTurret";
		}
		if(type.ToLower() == "mothership"){
			type = "Alien-Mothership";
		}
		if(type.ToLower() == "point"){
			type = "Scenarios/Point";
		}

		if(!type.Contains("/")){
			type = ctgGlobalVariables.ResourceFolder(type) + type;
		}

		// Position and rotation are parsed with the flag false, unlike the action spawn. An "r" in
		// the third field treats the position as an offset in the local player's space, and
		// TransformPoint converts it to world space.
		Vector3 tPos = ctgGameType.ParsePosition(values[3], false);
		Quaternion tRot = ctgGameType.ParseRotation(values[4], false);

		if(currentPlayer != null){
			//based on me
			if(values[2] == "r"){
				tPos = currentPlayer.transform.TransformPoint(tPos);
			}
		}

		// The position is then moved clear of nearby colliders where possible.
		tPos = CheckSpawnPos(tPos);

		string typeCode = ctgGameType.GetTypeCode(type);

		// Generated like the action spawn's AUTO names: race, type code and an integer from 100 to
		// 998.
		string name = ctgGlobalVariables.ColorToRace(type) + "-" + typeCode + Random.Range(100, 999).ToString();

		//override that dumb thing that has a folder name
		name = name.Replace("Environment/", string.Empty);

		//encode what we've created
		string namecolor = values[5];
		string findbytag = values[6];
		string behavior = values.Length > 7 ? values[7] : string.Empty;

		//override for spacestation
		if(findbytag.ToLower() == "spacestation"){
			findbytag = "SpaceStation";
		}

		string nubUTF8 = "***GMSPAWN***\n";
		nubUTF8 += currentLine + "\n";
		nubUTF8 += name + "\n";
		nubUTF8 += namecolor + "\n";
		nubUTF8 += findbytag + "\n";
		nubUTF8 += behavior + "\n";

		ctgNet.RequestNetworkInstantiate(type, nubUTF8, tPos, tRot);
	}

	/// <summary>
	/// Starts the called event's script once per iteration, waiting postDelay seconds after each
	/// start. Each run is its own coroutine, so runs overlap when a script takes longer than the
	/// delay: 3 iterations with a 2 second delay start at about 0, 2 and 4 seconds. Zero or
	/// negative iterations start nothing but still mark the caller as done.
	/// </summary>
	IEnumerator EventIterator(ctgEventScript es, ctgEvent callingEvent, ctgInterface parentInterface, ctgInterface currentTargetInterface, ctgEvent eventCalled, int iterations, float postDelay){
		yield return null;
		for(int i = 0; i < iterations; i ++){
			if(eventCalled == null){
				continue;
			}

			if(callingEvent != null){
				callingEvent.status = "interation " + (i + 1) + " of " + iterations;
			}

			StartCoroutine(ParseEventScript(es, eventCalled, string.Empty, parentInterface, currentTargetInterface));
			yield return new WaitForSeconds(postDelay);
		}

		//override callee
		if(callingEvent != null){
			callingEvent.status = "ran " + iterations + " iterations";
		}
	}

	/// <summary>
	/// Maps ai| shorthands, matched case-insensitively, to the codes the ai action command sends
	/// for attack, creep, ignore and wander; sleep shares ignore's code. ai|target keeps the rest
	/// of the line in lower case, e.g. "AI|Target|X" becomes "a|c|t|x", and any other message
	/// passes through unchanged.
	/// </summary>
	string MsgFilter(string msg){
		string msgLower = msg.ToLower();
		if(msgLower == "ai|attack"){return "a|c|a";}
		if(msgLower == "ai|creep"){return "a|c|f";}
		if(msgLower == "ai|sleep"){return "a|c|i";}
		if(msgLower == "ai|ignore"){return "a|c|i";}
		if(msgLower == "ai|wander"){return "a|c|w";}
		if(msgLower.StartsWith("ai|target")){return msgLower.Replace("ai|target", "a|c|t");}
		return msg;
	}

	/// <summary>
	/// Tries up to 20 candidates, testing each for any collider within 200 units. After each failed
	/// test the candidate moves by a random integer offset from -200 to 199 on each axis, so the
	/// offsets accumulate. The first clear point is returned; if none of the 20 is clear, the
	/// original position comes back.
	/// </summary>
	public Vector3 CheckSpawnPos(Vector3 pos){
		Vector3 tPos = pos;
		
		for(int i = 0; i < 20; i ++){ //try 20 times
			if(Physics.CheckSphere(tPos, 200f) == false){
				//we're clear!
				return tPos;
			}
			
			//bump it
			tPos.x += Random.Range(-200, 200);
			tPos.y += Random.Range(-200, 200);
			tPos.z += Random.Range(-200, 200);
		}
		
		return pos;
	}

}
