namespace PowerUI.Css{
	
	/// <summary>
	/// Being a CssFunction, a unit is found and registered by CssFunctions.Setup through GetNames.
	/// </summary>
	public class CssUnit:CssFunction{
		/// <summary>The suffix placed after the unit value.</summary>
		public string Suffix;
		/// <summary>The prefix placed before the unit value.</summary>
		public string Prefix;
		
		public CssUnit():base(){
		}
		
	}
	
}
