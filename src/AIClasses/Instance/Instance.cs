/*
 * Holds one instance record parsed from a '|' separated string, its extra name:value pairs and its
 * objects keyed by string. FindObjectInCoords returns the first object whose currentCoords string
 * is exactly equal to the one given, or null when there is none.
 */
using System;
using System.Collections.Generic;

public class ctgInstance  {

	public int state = 0;

	public string instance_id = string.Empty;
	public string gameType = string.Empty;
	public string userName = string.Empty;

	public Dictionary<string, string> nvp = new Dictionary<string, string>();
	public Dictionary<string, ctgInstanceObject> objectList = new Dictionary<string, ctgInstanceObject>();

	public ctgInstance ()
	{
	}

	public void ParseData(string instanceDataString) {

		nvp = new Dictionary<string, string>();

		if (instanceDataString == string.Empty) {
			return;
		}
		
		// Field layout: index 1 is the id, 2 the game type, 3 the user name and 5 the state, and
		// everything from 6 on is a name:value pair; indexes 0 and 4 are not read.
		string[] lines = instanceDataString.Split('|');
		instance_id = lines[1];
		gameType = lines[2];
		userName = lines[3];
		state = ctgGlobalVariables.CheckInt(lines[5]);
		
		for (int j = 6; j < lines.Length; j++) {
			
			string[] lineData = lines[j].Split(':');
			if (lineData.Length < 2) {
				continue;
			}
			
			// Only the first two ':' parts are kept, and a name that repeats makes Dictionary.Add
			// throw.
			nvp.Add(lineData[0], lineData[1]);
		}
	}

	public ctgInstanceObject FindObjectInCoords(string coords) {

		if (objectList == null) {
			return null;
		}

		if (objectList.Count <= 0) {
			return null;
		}

		foreach (ctgInstanceObject io in objectList.Values) {
			if (io.currentCoords == coords) {
				return io;
			}
		}

		return null;
	}
}
