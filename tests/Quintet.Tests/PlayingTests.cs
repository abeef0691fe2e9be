using System;
using System.IO;
using UnityEngine;
using Xunit;

// The gamePlay scene: the showroom's ships, the launched ship with its console, its stations and its flight.
public class PlayingTests {

	// What the game logs while the steps run.
	static string Logged (Action steps) {
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			steps();
		}
		finally {
			Console.SetOut(stdout);
		}
		return log.ToString();
	}

	[Fact]
	public void ShowroomBuildsAtBoot () {
		string log = Logged(() => {
			StartTests.Boot();
			EngineHost.Frame(200);
		});

		Transform sampler = GameObject.Find("_Sampler").transform;
		// its light and the five races' five ships
		Assert.Equal(26, sampler.childCount);
		Assert.NotNull(sampler.FindChild("Blue-Quintet(Clone)"));
		Assert.DoesNotContain("Exception:", log);
	}
}
