namespace PowerUI.Css{
	
	/// <summary>
	/// Base class for css functions.
	/// </summary>
	
	public class CssFunction{
		public string Name;
		
		public CssFunction(){}
		
		/// <summary>
		/// With a null result CssFunctions.Add skips the function. The first name becomes Name.
		/// </summary>
		public virtual string[] GetNames(){
			return null;
		}
		
	}
	
}
