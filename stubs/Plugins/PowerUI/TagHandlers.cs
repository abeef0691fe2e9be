// Stand-in for PowerUI's tag handlers (Kulestar's PowerUI): what a tag does beyond being an element.
namespace PowerUI{
	
	/// <summary>
	/// The handler of an ordinary tag; the hooks are where a tag reacts to its layout.
	/// </summary>
	
	public class HtmlTagHandler{
		public Element Element;
		/// <summary>True if the element's size is not taken from its parent.</summary>
		public bool IsIsolated;
		
		/// <summary>Called once the tag and its attributes are read.</summary>
		public virtual void OnTagLoaded(){}
		public virtual void WidthChanged(){}
		public virtual void HeightChanged(){}
		public virtual void OnLayout(){}
		
	}
	
	/// <summary>
	/// An &lt;input&gt;; type hscroll/vscroll is a scrollbar made of up button, track (with its tab) and down button.
	/// </summary>
	
	public class InputTag:HtmlTagHandler{
		public string Type;
		
		public override void OnTagLoaded(){
			Type=Element["type"];
			
			if(Type=="hscroll" || Type=="vscroll"){
				Element.innerHTML="<scrollup></scrollup><scrollbar><scrolltab></scrolltab></scrollbar><scrolldown></scrolldown>";
			}
		}
		
	}
	
}
