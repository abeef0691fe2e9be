// Stand-in for PowerUI's Document (Kulestar's PowerUI): an element tree under <html> with its style sheet; draws nothing.
using System.Collections.Generic;
using PowerUI.Css;

namespace PowerUI{
	
	public class Document{
		/// <summary>The root element.</summary>
		public Element html;
		public Renderman Renderer;
		/// <summary>The focused element.</summary>
		public Element activeElement;
		/// <summary>The element the mouse is over (nothing is drawn, so only the host sets it).</summary>
		public Element MousedOver;
		/// <summary>The style sheet, by selector (e.g. "#id", ".class", "div").</summary>
		public Dictionary<string,SelectorStyle> Styles=new Dictionary<string,SelectorStyle>();
		
		public Document(){
			// The css properties are found among this assembly's types:
			CssProperties.Setup(typeof(Document).Assembly.GetTypes());
			Renderer=new Renderman(this);
			html=new Element(this,null,"html");
		}
		
		public string innerHTML{
			get{
				return html.innerHTML;
			}
			set{
				Styles.Clear();
				html.innerHTML=value;
				html.Style.Computed.RefreshSelector(SelectorType.Tag);
			}
		}
		
		public Element getElementById(string id){
			if(html.id==id){
				return html;
			}
			return html.getElementById(id);
		}
		
		public SelectorStyle getStyleBySelector(string selector){
			SelectorStyle style;
			Styles.TryGetValue(selector,out style);
			return style;
		}
		
		/// <summary>Adds the rules of a style sheet (simple selectors, comma separated).</summary>
		
		public void AddStyle(string css){
			int start;
			while((start=css.IndexOf("/*"))>=0){
				int end=css.IndexOf("*/",start+2);
				css=css.Remove(start,(end<0?css.Length:end+2)-start);
			}
			
			foreach(string block in css.Split('}')){
				int open=block.IndexOf('{');
				if(open<0){
					continue;
				}
				
				foreach(string part in block.Substring(0,open).Split(',')){
					string selector=part.Trim();
					if(selector.Length==0){
						continue;
					}
					
					SelectorStyle style=getStyleBySelector(selector);
					if(style==null){
						Styles[selector]=style=new SelectorStyle(selector);
					}
					style.SetDeclarations(block.Substring(open+1));
				}
			}
		}
		
	}
	
}
