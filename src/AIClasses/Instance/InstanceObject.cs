/*
 * Holds one object of an instance, filled by ParseData from a '|' separated record. The instance
 * id is handed back through the out parameter rather than stored.
 */
using System;

public class ctgInstanceObject  {

	public int state = 0;

	public string object_id = string.Empty;
	public string objectType = string.Empty;
	public string currentCoords = string.Empty;
	public string name = string.Empty;

	public int faction = -1;
	public float health = 100;
	public float healthCurrent = 100;

	public ctgInstanceObject ()
	{
	}

	public void ParseData(string objectString, out string instance_id) {

		instance_id = string.Empty;

		if (objectString == string.Empty) {
			return;
		}
		
		// After the "instanceobject|" prefix is removed, fields 0 to 8 are the instance id, object
		// id, type, name, coords, faction, state, health and current health.
		objectString = objectString.Replace("instanceobject|", string.Empty);
		
		string[] lines = objectString.Split('|');
		
		instance_id = lines[0];
		object_id = lines[1];
		objectType = lines[2];
		name = lines[3];
		currentCoords = lines[4];
		faction = ctgGlobalVariables.CheckInt(lines[5]);
		state = ctgGlobalVariables.CheckInt(lines[6]);
		health = ctgGlobalVariables.CheckFloat(lines[7]);
		healthCurrent = ctgGlobalVariables.CheckFloat(lines[8]);
	}
}
