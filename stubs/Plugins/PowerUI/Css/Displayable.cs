// Stand-in for PowerUI's displayable css properties, transforms and round corners (Kulestar's PowerUI): they keep mesh blocks that draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace PowerUI.Css{
	
	/// <summary>
	/// A css property that is drawn (background, border, text): rendering lays out its mesh blocks, painting colours them.
	/// </summary>
	
	public class DisplayableProperty{
		public Element Element;
		public bool Changed;
		public MeshBlock FirstBlock;
		public List<MeshBlock> Blocks=new List<MeshBlock>();
		
		public DisplayableProperty(Element element){
			Element=element;
		}
		
		public virtual void SetOverlayColour(Color colour){}
		
		/// <summary>Colours the blocks.</summary>
		public virtual void Paint(){}
		
		/// <summary>Makes the blocks.</summary>
		protected virtual void Layout(){}
		
		public void Render(){
			ClearBlocks();
			Changed=false;
			Layout();
		}
		
		public void RequestPaint(){
			Element.Document.Renderer.RequestPaint(Element.Style);
		}
		
		public MeshBlock Add(){
			MeshBlock block=new MeshBlock();
			Blocks.Add(block);
			if(FirstBlock==null){
				FirstBlock=block;
			}
			return block;
		}
		
		public void ClearBlocks(){
			Blocks.Clear();
			FirstBlock=null;
		}
		
		public void ApplyTransform(){
			Transform(Element.Style.Computed.Transform);
		}
		
		public void Transform(Transformation transform){
			for(int i=0;i<Blocks.Count;i++){
				Blocks[i].Transform=transform;
			}
		}
		
	}
	
	public class BorderProperty:DisplayableProperty{
		public int WidthTop;
		public int WidthRight;
		public int WidthBottom;
		public int WidthLeft;
		/// <summary>Rounded corners (none here: no border-radius property).</summary>
		public RoundCorner[] Corners;
		
		public BorderProperty(Element element):base(element){}
		
		public void ApplyBorderTransform(){
			ApplyTransform();
		}
		
		/// <summary>Corners make no blocks of their own here.</summary>
		public void RenderCorners(){}
		
		public void BorderTransform(Transformation transform){
			Transform(transform);
		}
		
	}
	
	public class BackgroundImage:DisplayableProperty{
		
		public BackgroundImage(Element element):base(element){}
		
	}
	
	public class TextRenderingProperty:DisplayableProperty{
		/// <summary>Width of a trailing space, in pixels.</summary>
		public int EndSpaceSize;
		
		public TextRenderingProperty(Element element):base(element){}
		
	}
	
	/// <summary>
	/// A css transform (a translation here), resolved against the parents' transforms.
	/// </summary>
	
	public class Transformation{
		public bool Changed;
		/// <summary>The translation including the parents' ones.</summary>
		public Vector3 WorldTranslate;
		private Vector3 translate;
		
		public Transformation(){}
		
		public Vector3 Translate{
			get{return translate;}
			set{
				translate=value;
				Changed=true;
			}
		}
		
		public void RecalculateMatrix(ComputedStyle style){
			Changed=false;
			WorldTranslate=translate;
			
			for(Element parent=style.Element.parentNode;parent!=null;parent=parent.parentNode){
				Transformation parentTransform=parent.Style.Computed.Transform;
				if(parentTransform!=null){
					WorldTranslate+=parentTransform.WorldTranslate;
					break;
				}
			}
		}
		
	}
	
	/// <summary>
	/// The transforms of the elements being rendered; Last is the innermost.
	/// </summary>
	
	public class TransformationStack{
		public Transformation Last;
		private List<Transformation> stack=new List<Transformation>();
		
		public void Push(Transformation transform){
			stack.Add(transform);
			Last=transform;
		}
		
		public void Pop(){
			stack.RemoveAt(stack.Count-1);
			Last=(stack.Count==0)?null:stack[stack.Count-1];
		}
		
	}
	
	/// <summary>
	/// A rounded corner of a border.
	/// </summary>
	
	public class RoundCorner{
		/// <summary>How many segments a corner's curve has.</summary>
		public static int Resolution=4;
	}
	
}
