using PowerUI;
using PowerUI.Css;
using UnityEngine;
using Xunit;

public class PowerUITests {

	[Fact]
	public void CssPropertiesAndFunctionsAreSetUpFromTheirTypes () {
		CssProperties.Properties = null;
		CssFunctions.Functions = null;
		System.Type[] types = typeof(CssProperty).Assembly.GetTypes();
		CssProperties.Setup(types);
		CssFunctions.Setup(types);

		Assert.IsType<DisplayProperty>(CssProperties.Get("display"));
		Assert.IsType<WidthProperty>(CssProperties.Get("nothing", "width"));
		Assert.Null(CssProperties.Get("no-such-property"));
		Assert.NotNull(CssFunctions.Functions);
	}

	[Fact]
	public void ComputedStyleIsAppliedToTheElement () {
		UI.Start();
		UI.document.innerHTML = "<div id='outer' style='width:200px'><span id='inner' class='x y' style='width:50%;display:none'>Hi</span></div>";
		Element inner = UI.document.getElementById("inner");

		Assert.Equal("x y", inner.className);
		ComputedStyle computed = inner.Style.Computed;
		Assert.Equal(DisplayType.None, computed.Display);
		Assert.Equal(100, computed.InnerWidth);
	}

	[Fact]
	public void BackgroundColourIsOverlaid () {
		UI.Start();
		UI.document.innerHTML = "<div id='panel' style='background-color:#ff8000'></div>";
		BackgroundColour background = UI.document.getElementById("panel").Style.Computed.BGColour;

		background.SetOverlayColour(new Color(0.5f, 0.5f, 0.5f, 1f));

		Assert.Equal(0.5f, background.BackingColour.r, 3);
		Assert.Equal(0.25f, background.BackingColour.g, 2);
		Assert.Equal(1f, background.BaseColour.r, 3);
	}
}
