// Stand-in for PowerUI's Element (Kulestar's PowerUI): an HTML element with attributes, style and child elements; draws nothing.
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using PowerUI.Css;

namespace PowerUI{
	
	/// <summary>
	/// Holds an element's tag, lowercase-keyed attributes, children and inline style, and keeps
	/// these in step with its ComputedStyle. Setting id, class or style passes the value on as a
	/// selector or inline declarations, and changing children or innerHTML asks for a new layout.
	/// Focus lives in Document.activeElement, so only one element is focused at a time. Events read
	/// a "Type.Method" attribute and call that static method by reflection across the loaded
	/// assemblies, giving it a UIEvent, or the FormData of the nearest enclosing form for submit.
	/// </summary>
	public class Element{
		public string tagName;
		public Document Document;
		public Element parentNode;
		public List<Element> childNodes=new List<Element>();
		/// <summary>The attributes, by lowercase name.</summary>
		public Dictionary<string,string> Properties=new Dictionary<string,string>();
		public ElementStyle Style;
		public HtmlTagHandler Handler;
		public InputTag HorizontalScrollbar;
		public InputTag VerticalScrollbar;
		public bool HScrollbar;
		public bool VScrollbar;
		
		/// <summary>Makes an element from the html of its tag, e.g. "&lt;div id='a'/&gt;", in the screen document.</summary>
		
		public Element(string html):this(html,null){}
		
		public Element(string html,Element parent){
			parentNode=parent;
			Document=(parent==null)?UI.document:parent.Document;
			Style=new ElementStyle(this);
			HtmlParser.Parse(html,this,true);
		}
		
		internal Element(Document document,Element parent,string tag){
			Document=document;
			parentNode=parent;
			Style=new ElementStyle(this);
			SetTag(tag);
		}
		
		internal void SetTag(string tag){
			tagName=tag;
			Handler=(tag=="input")?new InputTag():new HtmlTagHandler();
			Handler.Element=this;
			
			if(tag!="#text"){
				Style.Computed.SetSelector(SelectorType.Tag,tag);
			}
		}
		
		public ElementStyle style{
			get{
				return Style;
			}
		}
		
		/// <summary>Gets or sets an attribute; id, class and style apply as they are set.</summary>
		
		public string this[string name]{
			get{
				string value;
				Properties.TryGetValue(name.ToLower(),out value);
				return value;
			}
			set{
				name=name.ToLower();
				Properties[name]=value;
				
				if(name=="id"){
					Style.Computed.SetSelector(SelectorType.ID,string.IsNullOrEmpty(value)?null:"#"+value);
				}else if(name=="class"){
					string classes=(value==null)?"":string.Join(" ",value.Split(new char[]{' '},System.StringSplitOptions.RemoveEmptyEntries));
					Style.Computed.SetSelector(SelectorType.Class,classes==""?null:"."+classes);
				}else if(name=="style" && value!=null){
					Style.SetDeclarations(value);
				}
			}
		}
		
		public string id{
			get{return this["id"];}
			set{this["id"]=value;}
		}
		
		public string className{
			get{
				string value=this["class"];
				return (value==null)?"":value;
			}
			set{this["class"]=value;}
		}
		
		public string value{
			get{return this["value"];}
			set{this["value"]=value;}
		}
		
		/// <summary>The child elements as html; setting it parses the html into child elements.</summary>
		
		public virtual string innerHTML{
			get{
				StringBuilder html=new StringBuilder();
				for(int i=0;i<childNodes.Count;i++){
					childNodes[i].ToHtml(html);
				}
				return html.ToString();
			}
			set{
				for(int i=0;i<childNodes.Count;i++){
					childNodes[i].parentNode=null;
				}
				childNodes.Clear();
				
				if(!string.IsNullOrEmpty(value)){
					HtmlParser.Parse(value,this,false);
				}
				Style.Computed.RequestLayout();
			}
		}
		
		internal virtual void ToHtml(StringBuilder html){
			html.Append('<').Append(tagName);
			foreach(KeyValuePair<string,string> attribute in Properties){
				html.Append(' ').Append(attribute.Key).Append("=\"").Append((attribute.Value??"").Replace("\"","&quot;")).Append('"');
			}
			
			if(HtmlParser.IsVoid(tagName)){
				html.Append("/>");
				return;
			}
			
			html.Append('>');
			for(int i=0;i<childNodes.Count;i++){
				childNodes[i].ToHtml(html);
			}
			html.Append("</").Append(tagName).Append('>');
		}
		
		public Element getElementById(string id){
			for(int i=0;i<childNodes.Count;i++){
				Element child=childNodes[i];
				if(child.id==id){
					return child;
				}
				
				Element found=child.getElementById(id);
				if(found!=null){
					return found;
				}
			}
			return null;
		}
		
		public List<Element> getElementsByClassName(string name){
			List<Element> found=new List<Element>();
			AddByClassName(name,found);
			return found;
		}
		
		private void AddByClassName(string name,List<Element> found){
			for(int i=0;i<childNodes.Count;i++){
				Element child=childNodes[i];
				if(System.Array.IndexOf(child.className.Split(' '),name)>=0){
					found.Add(child);
				}
				child.AddByClassName(name,found);
			}
		}
		
		public void AppendNewChild(Element element){
			element.parentNode=this;
			element.Document=Document;
			childNodes.Add(element);
			element.Style.Computed.ParentChanged();
			Style.Computed.RequestLayout();
		}
		
		public void removeChild(Element element){
			if(childNodes.Remove(element)){
				element.parentNode=null;
				element.Style.Computed.ClearBlocks();
				Style.Computed.RequestLayout();
			}
		}
		
		/// <summary>Tells the children that this inner width changed (% sizes follow it).</summary>
		
		public void SetWidthForKids(ComputedStyle style){
			for(int i=0;i<childNodes.Count;i++){
				childNodes[i].Style.Computed.SetParentDimension(style.InnerWidth,true,style);
			}
		}
		
		public void SetHeightForKids(ComputedStyle style){
			for(int i=0;i<childNodes.Count;i++){
				childNodes[i].Style.Computed.SetParentDimension(style.InnerHeight,false,style);
			}
		}
		
		public int scrollTop{
			get{return Style.Computed.ScrollTop;}
			set{
				Style.Computed.ScrollTop=value;
				Style.Computed.RequestLayout();
			}
		}
		
		/// <summary>The visible height of the content.</summary>
		
		public int scrollHeight{
			get{return Style.Computed.InnerHeight;}
		}
		
		/// <summary>The full height of the content.</summary>
		
		public int contentHeight{
			get{return Style.Computed.ContentHeight;}
		}
		
		public bool IsMousedOver(){
			for(Element over=Document.MousedOver;over!=null;over=over.parentNode){
				if(over==this){
					return true;
				}
			}
			return false;
		}
		
		public bool focused{
			get{return Document.activeElement==this;}
		}
		
		public void Focus(){
			if(Document.activeElement!=null && Document.activeElement!=this){
				Document.activeElement.Unfocus();
			}
			Document.activeElement=this;
		}
		
		public void Unfocus(){
			if(Document.activeElement==this){
				Document.activeElement=null;
			}
		}
		
		/// <summary>
		/// Raises an event: runs the static method that the attribute names (e.g. onmousedown="ctgUIBuilder.UIHandler")
		/// with the given argument. False if the attribute or method is not there.
		/// </summary>
		
		public bool Run(string attribute,object argument){
			string method=this[attribute];
			int dot=(method==null)?-1:method.LastIndexOf('.');
			if(dot<0){
				return false;
			}
			
			foreach(Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()){
				System.Type type=assembly.GetType(method.Substring(0,dot));
				MethodInfo info=(type==null)?null:type.GetMethod(method.Substring(dot+1),BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Static);
				if(info!=null){
					info.Invoke(null,new object[]{argument});
					return true;
				}
			}
			return false;
		}
		
		public bool OnMouseDown(){
			return Run("onmousedown",new UIEvent(this));
		}
		
		public bool OnMouseUp(){
			return Run("onmouseup",new UIEvent(this));
		}
		
		public bool OnClick(){
			return Run("onclick",new UIEvent(this));
		}
		
		/// <summary>Submits the form this element is in: runs its onsubmit with the form's FormData.</summary>
		
		public bool submit(){
			Element form=this;
			while(form!=null && form.tagName!="form"){
				form=form.parentNode;
			}
			return form!=null && form.Run("onsubmit",new FormData(form));
		}
		
	}
	
	/// <summary>
	/// A run of text between tags.
	/// </summary>
	
	public class TextElement:Element{
		public string text;
		
		internal TextElement(Document document,Element parent,string text):base(document,parent,"#text"){
			this.text=text;
		}
		
		public override string innerHTML{
			get{return text;}
			set{text=value;}
		}
		
		internal override void ToHtml(StringBuilder html){
			html.Append(text);
		}
		
	}
	
}
