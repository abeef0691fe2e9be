/*
 * Parses the ground game's text records with no scene launched: instance and instance-object lines
 * split on '|', mission data on ','.
 */
using UnityEngine;
using Xunit;

public class GroundTests {

	[Fact]
	public void InstanceDataParsesIntoItsInstanceAndObjects () {
		ctgInstance instance = new ctgInstance();
		// State is the sixth field, after the unchecked "x"; "bad" has no colon, so only two
		// name:value pairs reach nvp.
		instance.ParseData("instance|inst-7|ctf|Ann|x|2|sector:A1|bad|lives:3");
		Assert.Equal("inst-7", instance.instance_id);
		Assert.Equal("ctf", instance.gameType);
		Assert.Equal("Ann", instance.userName);
		Assert.Equal(2, instance.state);
		Assert.Equal(2, instance.nvp.Count);
		Assert.Equal("3", instance.nvp["lives"]);

		string owner;
		ctgInstanceObject station = new ctgInstanceObject();
		station.ParseData("instanceobject|inst-7|obj-1|starbase|Haven|3,4|1|0|250|125.5", out owner);
		Assert.Equal("inst-7", owner);
		Assert.Equal("Haven", station.name);
		Assert.Equal(1, station.faction);
		Assert.Equal(125.5f, station.healthCurrent);
		instance.objectList.Add(station.object_id, station);

		Assert.Same(station, instance.FindObjectInCoords("3,4"));
		Assert.Null(instance.FindObjectInCoords("9,9"));

		instance.ParseData(string.Empty);
		Assert.Empty(instance.nvp);
	}

	[Fact]
	public void MissionDataParsesItsFieldsAndToleratesShortStrings () {
		ctgMissionData mission = new ctgMissionData("m1,guid-1,Rescue,5,6,open");
		Assert.Equal("m1", mission.missionKey);
		Assert.Equal("Rescue", mission.missionName);
		// Coordinates "5,6" span two comma fields but only "5" is kept, and ToString drops the
		// sixth field "open".
		Assert.Equal("5", mission.missionCoords);
		Assert.Equal("m1,guid-1,Rescue,5,6", mission.ToString());

		ctgMissionData shortMission = new ctgMissionData("m2,guid-2");
		Assert.Equal("guid-2", shortMission.missionGUID);
		Assert.Equal(string.Empty, shortMission.missionName);

		ctgMissionData empty = new ctgMissionData(string.Empty);
		// With no commas every field is empty, yet ToString still joins five of them.
		Assert.Equal(",,,,", empty.ToString());
	}
}
