// Stand-in for Wrench.TypeData (Kulestar's Wrench library, which PowerUI's css set-up calls).
namespace Wrench{
	
	public static class TypeData{
		
		public static bool IsSubclassOf(System.Type type,System.Type baseType){
			return type.IsSubclassOf(baseType);
		}
		
	}
	
}
