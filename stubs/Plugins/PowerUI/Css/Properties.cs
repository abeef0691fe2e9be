// Stand-in for PowerUI's css property classes (Kulestar's PowerUI): the few whose effect the game relies on.
using UnityEngine;

namespace PowerUI.Css{
	
	/// <summary>display: none, inline, block or inline-block.</summary>
	
	public class DisplayProperty:CssProperty{
		
		public override string[] GetProperties(){
			return new string[]{"display"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			string text=(value==null)?"":value.Text;
			
			if(text=="none"){
				style.Display=DisplayType.None;
			}else if(text=="block"){
				style.Display=DisplayType.Block;
			}else if(text=="inline-block"){
				style.Display=DisplayType.InlineBlock;
			}else{
				style.Display=DisplayType.Inline;
				style.EnforceNoInline();
			}
			
			style.RequestLayout();
		}
		
	}
	
	/// <summary>width: a fixed inner width.</summary>
	
	public class WidthProperty:CssProperty{
		
		public WidthProperty(){
			IsWidthOrHeight=true;
			IsXProperty=true;
		}
		
		public override string[] GetProperties(){
			return new string[]{"width"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			style.FixedWidth=(value!=null);
			if(value!=null){
				style.InnerWidth=value.PX;
			}
			
			style.SetPixelWidth(true);
			style.Element.SetWidthForKids(style);
			style.RequestLayout();
		}
		
	}
	
	/// <summary>height: a fixed inner height.</summary>
	
	public class HeightProperty:CssProperty{
		
		public HeightProperty(){
			IsWidthOrHeight=true;
		}
		
		public override string[] GetProperties(){
			return new string[]{"height"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			style.FixedHeight=(value!=null);
			if(value!=null){
				style.InnerHeight=value.PX;
			}
			
			style.SetPixelHeight(true);
			style.Element.SetHeightForKids(style);
			style.RequestLayout();
		}
		
	}
	
	/// <summary>background-color: the element's background colour.</summary>
	
	public class BackgroundColorProperty:CssProperty{
		
		public override string[] GetProperties(){
			return new string[]{"background-color"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			if(value==null){
				if(style.BGColour!=null){
					style.BGColour.ClearBlocks();
					style.BGColour=null;
				}
			}else{
				if(style.BGColour==null){
					style.BGColour=new BackgroundColour(style.Element);
					style.EnforceNoInline();
				}
				
				style.BGColour.BaseColour=value.GetColour();
				style.BGColour.SetOverlayColour(style.ColorOverlay);
			}
			
			style.RequestLayout();
		}
		
	}
	
	/// <summary>color-overlay: a colour that the element's colours are multiplied by.</summary>
	
	public class ColorOverlayProperty:CssProperty{
		
		public override string[] GetProperties(){
			return new string[]{"color-overlay"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			style.ColorOverlay=(value==null)?Color.white:value.GetColour();
			
			if(style.BGColour!=null){
				style.BGColour.SetOverlayColour(style.ColorOverlay);
			}
		}
		
	}
	
	/// <summary>translate: x [y] in pixels, as a transform.</summary>
	
	public class TranslateProperty:CssProperty{
		
		public override string[] GetProperties(){
			return new string[]{"translate"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			if(!style.SetupTransform(value)){
				return;
			}
			
			if(value==null){
				style.Transform.Translate=Vector3.zero;
			}else if(value.InnerValues!=null){
				style.Transform.Translate=new Vector3(value.InnerValues[0].PX,value.InnerValues[1].PX,0f);
			}else{
				style.Transform.Translate=new Vector3(value.PX,0f,0f);
			}
			
			style.RequestTransform();
		}
		
	}
	
	/// <summary>overflow: x [y]; auto or scroll give the element scrollbars.</summary>
	
	public class OverflowProperty:CssProperty{
		
		public override string[] GetProperties(){
			return new string[]{"overflow"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			style.OverflowX=Overflow(value,0);
			style.OverflowY=Overflow(value,1);
			style.ResetScrollbars();
		}
		
		/// <summary>The overflow of the given axis (0 x, 1 y).</summary>
		
		public static OverflowType Overflow(Value value,int axis){
			if(value!=null && value.InnerValues!=null){
				value=value.InnerValues[Mathf.Min(axis,value.InnerValues.Length-1)];
			}
			
			switch((value==null)?"":value.Text){
				case "hidden":
					return OverflowType.Hidden;
				case "scroll":
					return OverflowType.Scroll;
				case "auto":
					return OverflowType.Auto;
			}
			return OverflowType.Visible;
		}
		
	}
	
	/// <summary>overflow-y: auto or scroll give the element a vertical scrollbar.</summary>
	
	public class OverflowYProperty:CssProperty{
		
		public override string[] GetProperties(){
			return new string[]{"overflow-y"};
		}
		
		public override void Apply(ComputedStyle style,Value value){
			style.OverflowY=OverflowProperty.Overflow(value,1);
			style.ResetScrollbars();
		}
		
	}
	
}
