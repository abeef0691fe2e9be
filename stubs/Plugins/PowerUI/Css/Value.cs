// Stand-in for PowerUI's css Value (Kulestar's PowerUI): a parsed css value (text, pixels, percentage, inherit or a set of values).
using System.Globalization;
using UnityEngine;

namespace PowerUI.Css{
	
	public class Value{
		public ValueType Type;
		/// <summary>The value as written, e.g. "12px".</summary>
		public string Text;
		/// <summary>The number: pixels, or a fraction (0.5) for a percentage.</summary>
		public float Single;
		public int PX;
		public bool Important;
		/// <summary>The parts of a space separated value.</summary>
		public Value[] InnerValues;
		
		public Value(){}
		
		public Value(string text){
			Set(text);
		}
		
		/// <summary>
		/// Gets the index of the inner part named after a '.' (background-color.left: top 0, right 1, bottom 2, left 3; -1 if none)
		/// and removes it from the property name.
		/// </summary>
		
		public static int GetInnerIndex(ref string property){
			int dot=property.IndexOf('.');
			if(dot<0){
				return -1;
			}
			
			string inner=property.Substring(dot+1).ToLower();
			property=property.Substring(0,dot);
			return System.Array.IndexOf(new string[]{"top","right","bottom","left"},inner);
		}
		
		/// <summary>Parses the css text of a value.</summary>
		
		public void Set(string text){
			text=text.Trim();
			Important=text.EndsWith("!important");
			if(Important){
				text=text.Substring(0,text.Length-10).Trim();
			}
			
			string[] parts=text.Split(new char[]{' '},System.StringSplitOptions.RemoveEmptyEntries);
			float number;
			
			if(parts.Length>1){
				Set(text,ValueType.Set);
				InnerValues=new Value[parts.Length];
				for(int i=0;i<parts.Length;i++){
					InnerValues[i]=new Value(parts[i]);
				}
			}else if(text=="inherit"){
				Set(text,ValueType.Inherit);
			}else if(text.EndsWith("%")){
				Set(text,ValueType.Percentage);
			}else if(float.TryParse(Number(text),NumberStyles.Float,CultureInfo.InvariantCulture,out number)){
				Set(text,ValueType.Pixels);
			}else{
				Set(text,ValueType.Text);
			}
		}
		
		/// <summary>Sets the text and type; pixel and percentage values read their number.</summary>
		
		public void Set(string text,ValueType type){
			Text=text;
			Type=type;
			InnerValues=null;
			Single=0f;
			PX=0;
			
			if(type==ValueType.Pixels || type==ValueType.Percentage){
				float.TryParse(Number(text),NumberStyles.Float,CultureInfo.InvariantCulture,out Single);
				if(type==ValueType.Percentage){
					Single/=100f;
				}else{
					PX=(int)Single;
				}
			}
		}
		
		private static string Number(string text){
			if(text.EndsWith("fpx")){
				return text.Substring(0,text.Length-3);
			}
			if(text.EndsWith("px")){
				return text.Substring(0,text.Length-2);
			}
			return text.TrimEnd('%');
		}
		
		/// <summary>False if a percentage in it still depends on the parent's size.</summary>
		
		public bool IsAbsolute(){
			if(Type==ValueType.Percentage){
				return false;
			}
			
			if(InnerValues!=null){
				for(int i=0;i<InnerValues.Length;i++){
					if(!InnerValues[i].IsAbsolute()){
						return false;
					}
				}
			}
			return true;
		}
		
		/// <summary>Bakes a percentage into pixels of the given size.</summary>
		
		public void BakePX(int relativeTo){
			PX=(int)(Single*relativeTo);
		}
		
		/// <summary>Bakes the percentages against the parent: x properties (and even inner values) by width, others by height.</summary>
		
		public void MakeAbsolute(CssProperty property,Element element){
			Element parent=element.parentNode;
			if(parent==null){
				return;
			}
			
			ComputedStyle computed=parent.Style.Computed;
			if(Type==ValueType.Percentage){
				BakePX(property.IsXProperty?computed.InnerWidth:computed.InnerHeight);
			}else if(InnerValues!=null){
				for(int i=0;i<InnerValues.Length;i++){
					if(InnerValues[i].Type==ValueType.Percentage){
						InnerValues[i].BakePX((i%2==0)?computed.InnerWidth:computed.InnerHeight);
					}
				}
			}
		}
		
		/// <summary>Takes the parent's value (keeping the inherit type).</summary>
		
		public void InheritFrom(Value value){
			if(value==null){
				Text="";
				Single=0f;
				PX=0;
				InnerValues=null;
				return;
			}
			
			Text=value.Text;
			Single=value.Single;
			PX=value.PX;
			InnerValues=(value.InnerValues==null)?null:value.Copy().InnerValues;
		}
		
		public Value Copy(){
			Value copy=(Value)MemberwiseClone();
			if(InnerValues!=null){
				copy.InnerValues=new Value[InnerValues.Length];
				for(int i=0;i<InnerValues.Length;i++){
					copy.InnerValues[i]=InnerValues[i].Copy();
				}
			}
			return copy;
		}
		
		/// <summary>The colour of "#rgb", "#rgba", "#rrggbb", "#rrggbbaa" or "transparent"; black otherwise.</summary>
		
		public Color GetColour(){
			string hex=Text.Trim();
			if(hex=="transparent"){
				return new Color(0f,0f,0f,0f);
			}
			
			if(!hex.StartsWith("#")){
				return Color.black;
			}
			
			hex=hex.Substring(1);
			if(hex.Length<=4){
				string longHex="";
				foreach(char c in hex){
					longHex+=new string(c,2);
				}
				hex=longHex;
			}
			
			if(hex.Length==6){
				hex+="ff";
			}
			
			uint rgba;
			if(hex.Length!=8 || !uint.TryParse(hex,NumberStyles.HexNumber,CultureInfo.InvariantCulture,out rgba)){
				return Color.black;
			}
			return new Color((rgba>>24)/255f,((rgba>>16)&255)/255f,((rgba>>8)&255)/255f,(rgba&255)/255f);
		}
		
		public override string ToString(){
			return Text;
		}
		
	}
	
}
