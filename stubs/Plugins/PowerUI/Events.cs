// Stand-in for PowerUI's UIEvent and FormData (Kulestar's PowerUI): what an element's event handler is given.
using System.Collections.Generic;

namespace PowerUI{
	
	/// <summary>
	/// A mouse event on an element.
	/// </summary>
	
	public class UIEvent{
		/// <summary>The element the event happened on.</summary>
		public Element target;
		
		public UIEvent(Element target){
			this.target=target;
		}
		
	}
	
	/// <summary>
	/// The values of a submitted form's named fields.
	/// </summary>
	
	public class FormData{
		public Dictionary<string,string> Fields=new Dictionary<string,string>();
		
		public FormData(Element form){
			Add(form);
		}
		
		private void Add(Element element){
			for(int i=0;i<element.childNodes.Count;i++){
				Element child=element.childNodes[i];
				string name=child["name"];
				if(name!=null){
					Fields[name]=child.value??"";
				}
				Add(child);
			}
		}
		
		public string this[string name]{
			get{
				string value;
				Fields.TryGetValue(name,out value);
				return value;
			}
		}
		
	}
	
}
