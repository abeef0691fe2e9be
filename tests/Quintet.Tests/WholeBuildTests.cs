using UnityEngine;
using Xunit;

// The game's own classes that the first commit used and lacked, through the code that calls them.
public class WholeBuildTests {

	[Fact]
	public void ShipConsoleKeepsEachConsolesLogLines () {
		EngineHost.Reset();
		GameObject go = new GameObject("ShipConsoleController");
		go.SetActive(false);
		ShipConsole console = go.AddComponent<ShipConsole>();

		// Names that differ only in spaces or case share one log. A missing trailing <br/> is
		// added, and an existing one is not doubled.
		console.AddToConsoleLog(" Helm ", "Shields up");
		console.AddToConsoleLog("helm", "Hull breach<br/>");

		Assert.Equal("Shields up<br/>Hull breach<br/>", console.GetConsoleLog("HELM"));
		Assert.Equal(string.Empty, console.GetConsoleLog("science"));
		console.ClearAllConsoleLogs();
		Assert.Equal(string.Empty, console.GetConsoleLog("helm"));
	}
}
