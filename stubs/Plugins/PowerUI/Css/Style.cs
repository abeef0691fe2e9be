// Stand-in for PowerUI's Style, ElementStyle and SelectorStyle (Kulestar's PowerUI): css values by property.
using System.Collections.Generic;

namespace PowerUI.Css{
	
	/// <summary>
	/// A set of css values by property (the base of the inline, selector and computed styles).
	/// </summary>
	
	public class Style{
		public Element Element;
		public Dictionary<CssProperty,Value> Properties=new Dictionary<CssProperty,Value>();
		/// <summary>Properties that no CssProperty class handles, kept so their values can be read back.</summary>
		private static Dictionary<string,CssProperty> Unhandled=new Dictionary<string,CssProperty>();
		
		public Style(Element element){
			Element=element;
		}
		
		public Value this[CssProperty property]{
			get{
				Value value;
				Properties.TryGetValue(property,out value);
				return value;
			}
			set{
				if(value==null){
					Properties.Remove(property);
				}else{
					Properties[property]=value;
				}
			}
		}
		
		public Value this[string property]{
			get{
				return this[GetProperty(property)];
			}
		}
		
		/// <summary>The css property of the given name (one that applies nothing if no class handles it).</summary>
		
		public static CssProperty GetProperty(string name){
			CssProperty property=CssProperties.Get(name);
			if(property==null && !Unhandled.TryGetValue(name,out property)){
				property=CssProperties.Default();
				property.Name=name;
				Unhandled[name]=property;
			}
			return property;
		}
		
		/// <summary>Sets a property from its css text; an empty text removes it.</summary>
		
		public virtual void Set(string property,string value){
			this[GetProperty(property)]=string.IsNullOrEmpty(value)?null:new Value(value);
		}
		
		/// <summary>Sets the properties of a declaration block, e.g. "width:10px;display:none".</summary>
		
		public void SetDeclarations(string css){
			foreach(string declaration in css.Split(';')){
				int colon=declaration.IndexOf(':');
				if(colon>0){
					Set(declaration.Substring(0,colon).Trim().ToLower(),declaration.Substring(colon+1).Trim());
				}
			}
		}
		
	}
	
	/// <summary>
	/// An element's inline style (style="..."); each change is passed on to its computed style.
	/// </summary>
	
	public class ElementStyle:Style{
		public ComputedStyle Computed;
		
		public ElementStyle(Element element):base(element){
			Computed=new ComputedStyle(element);
		}
		
		public string display{get{return GetString("display");} set{Set("display",value);}}
		public string width{get{return GetString("width");} set{Set("width",value);}}
		public string height{get{return GetString("height");} set{Set("height",value);}}
		public string left{get{return GetString("left");} set{Set("left",value);}}
		public string top{get{return GetString("top");} set{Set("top",value);}}
		public string colorOverlay{get{return GetString("color-overlay");} set{Set("color-overlay",value);}}
		
		/// <summary>The inline value's text, else the computed one's; "" if neither.</summary>
		
		public string GetString(string property){
			CssProperty cssProperty=GetProperty(property);
			Value value=this[cssProperty];
			if(value==null){
				value=Computed[cssProperty];
			}
			return (value==null)?"":value.Text;
		}
		
		/// <summary>Sets an inline value; removing one falls back to the id, class and tag styles.</summary>
		
		public override void Set(string property,string value){
			CssProperty cssProperty=GetProperty(property);
			Value newValue=null;
			
			if(!string.IsNullOrEmpty(value)){
				newValue=new Value(value);
			}else{
				newValue=Computed.GetIDStyle(cssProperty);
				if(newValue==null){
					newValue=Computed.GetClassStyle(cssProperty);
				}
				if(newValue==null && Computed.TagSelector!=null){
					SelectorStyle tagStyle=Element.Document.getStyleBySelector(Computed.TagSelector);
					newValue=(tagStyle==null)?null:tagStyle[cssProperty];
				}
			}
			
			this[cssProperty]=string.IsNullOrEmpty(value)?null:newValue;
			Computed.ChangeProperty(cssProperty,newValue);
		}
		
	}
	
	/// <summary>
	/// The style of a style sheet selector, e.g. ".label" or "#console".
	/// </summary>
	
	public class SelectorStyle:Style{
		public string Selector;
		
		public SelectorStyle(string selector):base(null){
			Selector=selector;
		}
		
	}
	
}
