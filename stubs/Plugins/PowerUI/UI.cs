// Stand-in for PowerUI's UI facade (Kulestar's PowerUI): holds the one screen document; draws nothing.
using UnityEngine;

namespace PowerUI{
	
	/// <summary>
	/// The static facade over the screen document.
	/// </summary>
	
	public static class UI{
		/// <summary>The screen document (made by Start).</summary>
		public static Document document;
		public static ResolutionInfo Resolution;
		public static FilterMode TextFilterMode;
		/// <summary>Redraws per second.</summary>
		public static int Rate;
		
		public static void Start(){
			if(document==null){
				document=new Document();
			}
		}
		
		public static void SetRate(int fps){
			Rate=fps;
		}
		
		/// <summary>Lays out and paints whatever the document has asked for.</summary>
		
		public static void RedrawNow(){
			document.Renderer.Layout();
		}
		
		public static Renderman GetRenderer(){
			return document.Renderer;
		}
		
	}
	
	/// <summary>
	/// The scale the UI is drawn at.
	/// </summary>
	
	public class ResolutionInfo{
		public float Scale;
		
		public ResolutionInfo(float scale){
			Scale=scale;
		}
		
	}
	
}
