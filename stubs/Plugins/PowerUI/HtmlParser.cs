// Stand-in for PowerUI's HTML lexer (Kulestar's PowerUI): reads a small subset of HTML into Elements.
using System.Collections.Generic;

namespace PowerUI{
	
	/// <summary>
	/// Reads tags with attributes (quoted or not), nested and self-closing tags, text, comments and style blocks.
	/// </summary>
	
	internal static class HtmlParser{
		
		public static bool IsVoid(string tag){
			return tag=="input" || tag=="img" || tag=="br" || tag=="hr" || tag=="meta" || tag=="link";
		}
		
		/// <summary>Parses html into children of root; if self, the first tag is root itself.</summary>
		
		public static void Parse(string html,Element root,bool self){
			List<Element> open=new List<Element>();
			open.Add(root);
			int i=0;
			
			while(i<html.Length){
				Element top=open[open.Count-1];
				int lt=html.IndexOf('<',i);
				
				if(lt!=i){
					// Text up to the next tag:
					if(lt<0){
						lt=html.Length;
					}
					AddText(top,html.Substring(i,lt-i));
					i=lt;
					continue;
				}
				
				char next=(i+1<html.Length)?html[i+1]:' ';
				
				if(string.CompareOrdinal(html,i,"<!--",0,4)==0){
					int end=html.IndexOf("-->",i+4);
					i=(end<0)?html.Length:end+3;
					continue;
				}
				
				if(next=='!' || next=='?' || next=='/'){
					// Doctype or a closing tag:
					int end=html.IndexOf('>',i);
					if(end<0){
						end=html.Length;
					}
					
					if(next=='/'){
						string name=html.Substring(i+2,end-i-2).Trim().ToLower();
						for(int k=open.Count-1;k>0;k--){
							if(open[k].tagName==name){
								open.RemoveRange(k,open.Count-k);
								break;
							}
						}
					}
					i=end+1;
					continue;
				}
				
				if(!char.IsLetter(next)){
					AddText(top,"<");
					i++;
					continue;
				}
				
				// A start tag:
				int j=i+1;
				while(j<html.Length && !char.IsWhiteSpace(html[j]) && html[j]!='>' && html[j]!='/'){
					j++;
				}
				string tag=html.Substring(i+1,j-i-1).ToLower();
				
				Element element;
				if(self){
					self=false;
					element=root;
					element.SetTag(tag);
				}else{
					element=new Element(top.Document,top,tag);
					top.childNodes.Add(element);
				}
				
				bool closed=false;
				while(j<html.Length){
					char c=html[j];
					if(c=='>'){
						j++;
						break;
					}
					if(c=='/' || char.IsWhiteSpace(c)){
						closed=(c=='/');
						j++;
						continue;
					}
					
					int start=j;
					while(j<html.Length && html[j]!='=' && html[j]!='>' && html[j]!='/' && !char.IsWhiteSpace(html[j])){
						j++;
					}
					string name=html.Substring(start,j-start);
					string value="";
					
					while(j<html.Length && char.IsWhiteSpace(html[j])){
						j++;
					}
					
					if(j<html.Length && html[j]=='='){
						j++;
						while(j<html.Length && char.IsWhiteSpace(html[j])){
							j++;
						}
						
						if(j<html.Length && (html[j]=='"' || html[j]=='\'')){
							int end=html.IndexOf(html[j],j+1);
							if(end<0){
								end=html.Length;
							}
							value=html.Substring(j+1,end-j-1);
							j=end+1;
						}else{
							start=j;
							while(j<html.Length && html[j]!='>' && !char.IsWhiteSpace(html[j])){
								j++;
							}
							value=html.Substring(start,j-start);
						}
					}
					
					closed=false;
					element[name]=value;
				}
				
				element.Handler.OnTagLoaded();
				i=j;
				
				if(tag=="style" || tag=="script"){
					// Raw text up to the closing tag:
					int end=html.IndexOf("</"+tag,i,System.StringComparison.OrdinalIgnoreCase);
					if(end<0){
						end=html.Length;
					}
					
					string text=html.Substring(i,end-i);
					if(text.Length>0){
						element.childNodes.Add(new TextElement(element.Document,element,text));
					}
					
					if(tag=="style"){
						element.Document.AddStyle(text);
					}
					
					int close=html.IndexOf('>',end);
					i=(close<0)?html.Length:close+1;
					continue;
				}
				
				if(!closed && !IsVoid(tag) && element!=root){
					open.Add(element);
				}
			}
		}
		
		/// <summary>Adds a text element, unless the text is only whitespace between tags.</summary>
		
		private static void AddText(Element parent,string text){
			if(text.Trim().Length==0){
				return;
			}
			parent.childNodes.Add(new TextElement(parent.Document,parent,text));
		}
		
	}
	
}
