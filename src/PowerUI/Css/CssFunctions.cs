using System;
using System.Collections.Generic;
using PowerUI;

namespace PowerUI.Css{
	
	
	/// <summary>
	/// Assign each css functions a bit of content.
	/// </summary>
	
	public static class CssFunctions
	{
		public static Dictionary<string,CssFunction> Functions;
		
		
		/// <summary>
		/// Runs once; later calls return while Functions is set. Types need a public parameterless
		/// constructor, and generic types are skipped.
		/// </summary>
		public static void Setup(System.Type[] allTypes){
			
			if(Functions!=null){
				return;
			}
			
			// Setup:
			Functions=new Dictionary<string,CssFunction>();
			
			for(int i=allTypes.Length-1;i>=0;i--){
				
				System.Type refType=allTypes[i];
				
				if(refType.IsGenericType){
					continue;
				}
				
				if(Wrench.TypeData.IsSubclassOf(refType,typeof(CssFunction))){
					// Craft an instance of it:
					Add((CssFunction)Activator.CreateInstance(refType));
				}
				
			}
			
		}
		
		/// <summary>
		/// Adds the given cssFunction. Returns true if it was added successfully.
		/// </summary>
		
		public static bool Add(CssFunction cssFunction){
			string[] names=cssFunction.GetNames();
			
			if(names==null || names.Length==0){
				return false;
			}
			
			for(int i=0;i<names.Length;i++){
				string name=names[i].ToLower();
				
				if(i==0){
					cssFunction.Name=name;
				}
				
				// Names are lowercased. A repeated name overwrites, so with the reverse scan
				// earlier types in allTypes win.
				Functions[name]=cssFunction;
			}
			
			return true;
		}
		
		/// <summary>
		/// Tries to get the function by its name.
		/// Returns null if its not found or has no name.
		/// </summary>
		/// <returns>The cssFunction.</returns>
		
		public static CssFunction Get(string name){
			CssFunction func=null;
			// Case-sensitive lookup, so pass a lowercase name. Setup must run first.
			Functions.TryGetValue(name,out func);
			return func;
		}
		
	}
	
	
}
