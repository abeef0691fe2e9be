using UnityEngine;
namespace PowerUI.Css{
	/// <summary>
	/// Handles background colours.
	/// </summary>
	
	public class BackgroundColour:DisplayableProperty{
		/// <summary>
		/// BaseColour is kept so each overlay multiplies from it instead of compounding onto
		/// BackingColour.
		/// </summary>
		public UnityEngine.Color BaseColour;
		public UnityEngine.Color BackingColour;
		
		public BackgroundColour(Element element):base(element){}
		
		public override void SetOverlayColour(Color colour){
			BackingColour=BaseColour*colour;
			RequestPaint();
		}
		
		/// <summary>
		/// Called when this property is actually painted.
		/// </summary>
		
		public override void Paint(){
			// There is no block until Layout adds one, so a culled background paints nothing.
			if(FirstBlock==null){
				return;
			}
			
			FirstBlock.SetColour(BackingColour);
			FirstBlock.Paint();
		}
				
		/// <summary>
		/// Actual layout method. Runs just before renderer management.
		/// </summary>
		
		protected override void Layout(){
			Renderman renderer=Element.Document.Renderer;
			ComputedStyle style=Element.Style.Computed;
			
			// Get the final pixel size to display background with:
			int width=style.PaddedWidth;
			// Covers the padding box, placed inside the top and left borders.
			int height=style.PaddedHeight;
			
			// Go right to the top:
			int y=style.OffsetTop + style.BorderTop;
			int x=style.OffsetLeft + style.BorderLeft;
			
			// An invisible box returns before Add, so no block is created.
			if(renderer.IsInvisible(x,y,width,height)){
				return;
			}
			
			Add();
			
			FirstBlock.SetSolidColourUV();
			FirstBlock.SetColour(BackingColour);
			
			// ZIndex is relative, decrease it to fit inside the element.
			FirstBlock.SetClipped(renderer.ClippingBoundary,new BoxRegion(x,y,width,height),renderer,style.ZIndex-0.006f);
		}
		
	}
	
}
