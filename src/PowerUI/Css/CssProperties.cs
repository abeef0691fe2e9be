using System;
using System.Collections.Generic;
using PowerUI;

namespace PowerUI.Css{
	
	
	/// <summary>
	/// Assign each css property a bit of content.
	/// </summary>
	
	public static class CssProperties
	{
		public static Dictionary<string,CssProperty> Properties;
		public static Dictionary<string,CssProperty> TextProperties;
		
		
		/// <summary>
		/// Only the first call does anything, including the CssFunctions.Setup at the end.
		/// </summary>
		public static void Setup(System.Type[] allTypes){
			
			if(Properties!=null){
				return;
			}
			
			// Setup:
			Properties=new Dictionary<string,CssProperty>();
			TextProperties=new Dictionary<string,CssProperty>();
			
			for(int i=allTypes.Length-1;i>=0;i--){
				
				System.Type refType=allTypes[i];
				
				if(refType.IsGenericType){
					continue;
				}
				
				// Each property type needs a public parameterless constructor. Generic types are
				// skipped above because they can't be instantiated as they are.
				if(Wrench.TypeData.IsSubclassOf(refType,typeof(CssProperty))){
					// Craft an instance of it:
					Add((CssProperty)Activator.CreateInstance(refType));
				}
				
			}
			
			// Setup css functions too:
			CssFunctions.Setup(allTypes);
			
		}
		
		/// <summary>
		/// Gets a default css property.
		/// </summary>
		/// <returns>The css property.</returns>
		
		public static CssProperty Default(){
			// Returns a fresh instance on each call, registered under no name.
			return new CssProperty();
		}
		
		/// <summary>
		/// Adds the given css property. Returns true if it was added successfully.
		/// </summary>
		
		public static bool Add(CssProperty property){
			string[] propertyNames=property.GetProperties();
			
			if(propertyNames==null || propertyNames.Length==0){
				return false;
			}
			
			for(int i=0;i<propertyNames.Length;i++){
				string pName=propertyNames[i].ToLower();
				
				if(i==0){
					property.Name=pName;
				}
				
				// Every alias maps to the same instance. A repeated name overwrites, so with the
				// reverse scan the type earliest in allTypes wins.
				Properties[pName]=property;
				
				// Textual properties are also indexed under every alias.
				if(property.IsTextual){
					TextProperties[pName]=property;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Tries to get the property by its name.
		/// If its not found, tries to get the fallback.
		/// </summary>
		/// <returns>The prop.</returns>
		/// <param name="property">The main property name.</param>
		/// <param name="defaultProperty">The fallback property name.</param>
		
		public static CssProperty Get(string property,string defaultProperty){
			CssProperty prop=Get(property);
		
			if(prop==null){
				prop=Get(defaultProperty);
			}
		
			return prop;
		}
		
		/// <summary>
		/// Gets the underlying css property name and determines its inner index (e.g. corners exposed inside margin).
		/// (The given string has its name portion removed; you must get the property again using this newly formatted name).
		/// Note that if you want background-color.Left, you must call Get twice - once with background-color.left and once with background-color.
		/// It will return -1 if its got an inner index, but even with that, returned property CAN still be null.
		/// </summary>
		/// <param name="property">The property to get (name may be modified).</param>
		/// <param name="innerIndex">The given index. The default will be 0.</param>
		/// <returns>The css property matching the underlying name.</returns>
		
		public static CssProperty Get(string property,out int innerIndex){
		
			// GetInnerIndex may rewrite property, and the lookup uses the rewritten name.
			innerIndex=Value.GetInnerIndex(ref property);
			
			CssProperty prop=null;
			
			Properties.TryGetValue(property,out prop);
			
			return prop;
		}
		
		/// <summary>
		/// Gets the underlying css property. Returns null if its not found.
		/// Note that if you want background-color.Left, you must call Get twice - once with background-color.left and once with background-color.
		/// </summary>
		/// <param name="property">The property to get.</param>
		/// <returns>The css property matching the underlying name.</returns>
		
		public static CssProperty Get(string property){
		
			CssProperty prop=null;
			
			// Exact, case-sensitive match against the lowercased registered names. Properties is
			// null until Setup runs.
			Properties.TryGetValue(property,out prop);
			
			return prop;
		}
		
	}
	
	
}
