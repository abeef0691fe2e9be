// Stand-in for PowerUI's Renderman, MeshBlock and BoxRegion (Kulestar's PowerUI): lays out a document into mesh blocks that draw nothing.
using System.Collections.Generic;
using UnityEngine;
using PowerUI.Css;

namespace PowerUI{
	
	/// <summary>
	/// Renders a document: layout requests render the whole tree, paint requests repaint one style.
	/// </summary>
	
	public class Renderman{
		public Document RootDocument;
		public TransformationStack Transformations=new TransformationStack();
		/// <summary>The screen, in pixels.</summary>
		public BoxRegion ClippingBoundary;
		/// <summary>World units per screen pixel of the UI camera.</summary>
		public float WorldPerPixel=0.01f;
		public bool LayoutRequired;
		public List<Style> PaintRequests=new List<Style>();
		
		public Renderman(Document document){
			RootDocument=document;
			ClippingBoundary=new BoxRegion(0,0,Screen.width,Screen.height);
		}
		
		public void RequestLayout(){
			LayoutRequired=true;
		}
		
		public void RequestPaint(Style style){
			if(!PaintRequests.Contains(style)){
				PaintRequests.Add(style);
			}
		}
		
		/// <summary>True if the given pixel box is off the screen.</summary>
		
		public bool IsInvisible(int x,int y,int width,int height){
			BoxRegion screen=ClippingBoundary;
			return x>=screen.X+screen.Width || y>=screen.Y+screen.Height || x+width<=screen.X || y+height<=screen.Y;
		}
		
		/// <summary>Does the requested layout and paints.</summary>
		
		public void Layout(){
			ClippingBoundary=new BoxRegion(0,0,Screen.width,Screen.height);
			
			if(LayoutRequired){
				LayoutRequired=false;
				Render(RootDocument.html);
			}
			
			for(int i=0;i<PaintRequests.Count;i++){
				PaintRequests[i].Element.Style.Computed.Repaint();
			}
			PaintRequests.Clear();
		}
		
		private void Render(Element element){
			ComputedStyle computed=element.Style.Computed;
			if(computed.Display==DisplayType.None){
				return;
			}
			
			if(computed.Transform!=null){
				Transformations.Push(computed.Transform);
			}
			
			computed.Render();
			computed.Repaint();
			
			for(int i=0;i<element.childNodes.Count;i++){
				Render(element.childNodes[i]);
			}
			
			if(computed.Transform!=null){
				Transformations.Pop();
			}
		}
		
		/// <summary>The world point of a screen pixel (0,0 = top left) at the given depth.</summary>
		
		public Vector3 PixelToWorldUnit(float x,float y,float depth){
			return new Vector3((x-Screen.width/2f)*WorldPerPixel,(Screen.height/2f-y)*WorldPerPixel,depth);
		}
		
	}
	
	/// <summary>
	/// One quad of a displayable property: its colour, box, clip and depth.
	/// </summary>
	
	public class MeshBlock{
		public Color Colour;
		public bool SolidColourUV;
		public BoxRegion Region;
		public BoxRegion Clip;
		public float ZIndex;
		public Transformation Transform;
		/// <summary>True once painted.</summary>
		public bool Painted;
		
		public void SetColour(Color colour){
			Colour=colour;
		}
		
		public void SetSolidColourUV(){
			SolidColourUV=true;
		}
		
		/// <summary>Places the block on region, cut to clip.</summary>
		
		public void SetClipped(BoxRegion clip,BoxRegion region,Renderman renderer,float zIndex){
			float x=Mathf.Max(region.X,clip.X);
			float y=Mathf.Max(region.Y,clip.Y);
			Clip=clip;
			Region=new BoxRegion(x,y,Mathf.Max(0f,Mathf.Min(region.X+region.Width,clip.X+clip.Width)-x),Mathf.Max(0f,Mathf.Min(region.Y+region.Height,clip.Y+clip.Height)-y));
			ZIndex=zIndex;
		}
		
		public void Paint(){
			Painted=true;
		}
		
	}
	
	/// <summary>
	/// A box in screen pixels.
	/// </summary>
	
	public class BoxRegion{
		public float X;
		public float Y;
		public float Width;
		public float Height;
		
		public BoxRegion(float x,float y,float width,float height){
			X=x;
			Y=y;
			Width=width;
			Height=height;
		}
		
	}
	
}
