namespace PowerUI.Css{
	
	/// <summary>
	/// The final style as actually used by the renderer.
	/// </summary>
	
	public class ComputedStyle : Style{
		/// <summary>
		/// Each selector may carry a trailing ':modifier' (e.g. ':hover') while that modifier is
		/// set and a style for the modified name exists.
		/// </summary>
		public bool Clip;
		/// <summary>
		/// Defaults to white; multiplying a Color by white leaves it unchanged.
		/// </summary>
		public UnityEngine.Color ColorOverlay=UnityEngine.Color.white;
		/// <summary>Element z-index.</summary>
		public float ZIndex;
		public float FixedZIndex;

		/// <summary>Offset to this element from document top.</summary>
		public int OffsetTop;
		/// <summary>Offset to this element from document left.</summary>
		public int OffsetLeft;

		/// <summary>The full pixel width of this element. Includes margin.</summary>
		public int PixelWidth;
		/// <summary>The full pixel height of this element. Includes margin.</summary>
		public int PixelHeight;
		
		/// <summary>The inner width of this element.</summary>
		public int InnerWidth;
		/// <summary>The inner height of this element.</summary>
		public int InnerHeight;
		public bool FixedDepth;
		public bool FixedWidth;
		public bool FixedHeight;

		/// <summary>Offset to this element from the local offset parent's top.</summary>
		public int ParentOffsetTop;
		/// <summary>Offset to this element from the local offset parent's left.</summary>
		public int ParentOffsetLeft;

		/// <summary>
		/// Denominator for VisiblePercentageX/Y, so a value of 0 gives Infinity or NaN there.
		/// </summary>
		public int ContentWidth;
		public int ContentHeight;

		/// <summary>Width of top border.</summary>
		public int BorderTop;
		/// <summary>Width of left border.</summary>
		public int BorderLeft;
		
		/// <summary>How content lines are aligned in the full width of this element.</summary>
		public HorizontalAlignType HorizontalAlign=HorizontalAlignType.Auto;
		public HorizontalAlignType HorizontalAlignLast=HorizontalAlignType.Auto;
		
		/// <summary>Potential css transformation.</summary>
		public Transformation Transform;
		
		/// <summary>
		/// The int extremes mean no clamping until a limit is set. SetPixelWidth applies the
		/// maximum and then the minimum, so a minimum above the maximum wins. SetPixelHeight
		/// applies only the maximum.
		/// </summary>
		public int MaximumWidth=int.MaxValue;
		public int MaximumHeight=int.MaxValue;
		public int MinimumWidth=int.MinValue;
		public int MinimumHeight=int.MinValue;
		
		/// <summary>PaddedWidth = InnerWidth + right padding.</summary>
		public int PaddedWidth;
		/// <summary>
		/// Like PaddedWidth, this ends up holding both paddings once SetPixelHeight finishes.
		/// </summary>
		public int PaddedHeight;

		public int ScrollTop;
		public int ScrollLeft;

		/// <summary>
		/// Holds padding plus border, then has the scroll offset subtracted once SetSize completes.
		/// It shifts inner content, not the box.
		/// </summary>
		public int StyleOffsetTop;
		public int StyleOffsetLeft;

		public int MarginTop;
		public int MarginLeft;
		public int MarginRight;
		public int MarginBottom;

		public int PaddingTop;
		public int PaddingLeft;
		public int PaddingRight;
		public int PaddingBottom;

		/// <summary>True if using auto margin on the x axis.</summary>
		public bool AutoMarginX;

		/// <summary>True if using auto margin on the y axis.</summary>
		public bool AutoMarginY;

		/// <summary>How far down from the top is the content baseline.</summary>
		public int Baseline;
		
		public DisplayType Display=DisplayType.Inline;
		
		public OverflowType OverflowX=OverflowType.Visible;
		public OverflowType OverflowY=OverflowType.Visible;

		public VisibilityType Visibility=VisibilityType.Visible;

		public PositionType Position;
		public DirectionType DrawDirection=DirectionType.LTR;

		public float LineHeight=1f;

		public WhiteSpaceType WhiteSpace;
		
		public VerticalAlignType VerticalAlign;
		
		public int PositionTop;
		public int PositionLeft;
		public int PositionRight;
		public int PositionBottom;
		public bool RightPositioned;
		public bool BottomPositioned;
		
		public BorderProperty Border;
		public BackgroundImage BGImage;
		public BackgroundColour BGColour;
		public TextRenderingProperty Text;
		
		/// <summary>
		/// Padding box plus borders. Unlike PixelWidth and PixelHeight, it excludes margins.
		/// </summary>
		public int FullHeight;
		public int FullWidth;

		public string IDSelector;
		public string TagSelector;
		public string ClassSelector;
		/// <summary>
		/// Classes before the last one in a space-separated class value, in source order. The last
		/// class is held in ClassSelector.
		/// </summary>
		public string[] ExtraClassSelectors;
		
		public ComputedStyle NextPacked;
		public ComputedStyle NextOnLine;
		
		public ComputedStyle(Element element):base(element){}

		/// <summary>
		/// Changes the given css property to the given value.
		/// This style has the lowest priority.
		/// Only call this if nothing with a higher priority has claimed this property. E.g. id style.
		/// </summary>
		/// <param name="cssProperty">Name of the property.</param>
		/// <param name="newValue">New value.</param>
		
		public void ChangeClassProperty(string cssProperty,Value newValue){
			// Unknown property names are ignored.
			CssProperty p=CssProperties.Get(cssProperty);
			if(p==null){
				return;
			}
			ChangeClassProperty(p,newValue);
		}
		
		/// <summary>
		/// Changes the given css property to the given value.
		/// This style has the lowest priority.
		/// Only call this if nothing with a higher priority has claimed this property. E.g. id style.
		/// </summary>
		/// <param name="property">CssProperty.</param>
		/// <param name="newValue">New value.</param>
		
		public void ChangeClassProperty(CssProperty property,Value newValue){
			// The cascade is tag < class < id < inline. Each level writes through only if the
			// level above hasn't set the property. An id value is overridden only when the new
			// value is !important and the id value is not. A null (removal) never overrides it.
			Value c=GetIDStyle(property);
			
			if(c!=null){
				if(newValue==null || !newValue.Important || c.Important){
					// We'll just ignore the code below because the id already claimed this.
					return;
				}
			}
			
			// Goes through ChangeIDProperty so the inline level is still checked.
			ChangeIDProperty(property,newValue);
		}
		
		/// <summary>
		/// Gets the given property from the style which has the lowest priority of all of them.
		/// </summary>
		/// <returns>The value or null if it isn't found.</returns>
		/// <param name="property">Property.</param>
		
		public Value GetClassStyle(CssProperty property){
			// With no primary class, the extra class selectors are not consulted either.
			if(!string.IsNullOrEmpty(ClassSelector)){
				SelectorStyle g=Element.Document.getStyleBySelector(ClassSelector);
			
				Value c;
				
				if(g!=null){
					c=g[property];
					
					// If it exists, return it.
					if(c!=null){
						return c;
					}
				}
				
				// The primary class wins. Extras are then searched from last to first, so a later
				// class beats an earlier one.
				if(ExtraClassSelectors!=null){
					
					for(int i=ExtraClassSelectors.Length-1;i>=0;i--){
						g=Element.Document.getStyleBySelector(ExtraClassSelectors[i]);
						
						if(g==null){
							continue;
						}
						
						c=g[property];
											
						if(c!=null){
							return c;
						}
					}
					
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Gets the given property from the style which has the lowest priority of all of them.
		/// </summary>
		/// <returns>The value or null if it isn't found.</returns>
		/// <param name="property">Property.</param>
		
		public Value GetClassStyle(string property){
			
			
			if(!string.IsNullOrEmpty(ClassSelector)){
				SelectorStyle g=Element.Document.getStyleBySelector(ClassSelector);
				
				Value c;
				
				if(g!=null){
					c=g[property];
					
					// If it exists, return it.
					if(c!=null){
						return c;
					}
				}
				
				if(ExtraClassSelectors!=null){
					
					for(int i=ExtraClassSelectors.Length-1;i>=0;i--){
						g=Element.Document.getStyleBySelector(ExtraClassSelectors[i]);
						
						if(g==null){
							continue;
						}
						
						c=g[property];
						
						if(c!=null){
							return c;
						}
					}
					
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Changes the given css property to the given value.
		/// This is the final value to be used by the renderer, so it'll be the style declared by the id.
		/// Only call this if nothing with a higher priority has claimed this property. E.g. style="..".
		/// </summary>
		/// <param name="cssProperty">Name of the property.</param>
		/// <param name="newValue">New value.</param>
		
		public void ChangeIDProperty(string cssProperty,Value newValue){
			CssProperty p=CssProperties.Get(cssProperty);
			
			if(p==null){
				return;
			}
			ChangeIDProperty(p,newValue);
		}
		
		/// <summary>
		/// Changes the given css property to the given value.
		/// This is the final value to be used by the renderer, so it'll be the style declared by the id.
		/// Only call this if nothing with a higher priority has claimed this property. E.g. style="..".
		/// </summary>
		/// <param name="property">CssProperty.</param>
		/// <param name="newValue">New value.</param>
		
		public void ChangeIDProperty(CssProperty property,Value newValue){
			// Element.style is the top level, checked with the same !important rule as the lower
			// levels.
			Value c=Element.style[property];
			
			if(c!=null){
				if(newValue==null || !newValue.Important || c.Important){
					// We'll just ignore the code below because the inline claimed this.
					return;
				}
			}
			
			ChangeProperty(property,newValue);
		}
		
		
		/// <summary>
		/// Gets the given property from the style by its id.
		/// Do not use Element.Style otherwise you'll create an element style for every element needlessly.
		/// </summary>
		/// <returns>The value or null if it isn't found.</returns>
		/// <param name="property">Property.</param>
		
		public Value GetIDStyle(CssProperty property){
			if(!string.IsNullOrEmpty(IDSelector)){
				// Get the styling for this element:
				SelectorStyle g=Element.Document.getStyleBySelector(IDSelector);
				
				// If it exists, return it:
				if(g!=null){
					return g[property];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Gets the given property from the style by its id.
		/// Do not use Element.Style otherwise you'll create an element style for every element needlessly.
		/// </summary>
		/// <returns>The value or null if it isn't found.</returns>
		/// <param name="property">Property.</param>
		
		public Value GetIDStyle(string property){
			if(!string.IsNullOrEmpty(IDSelector)){
				// Get the styling for this element:
				SelectorStyle g=Element.Document.getStyleBySelector(IDSelector);
				
				// If it exists, return it:
				if(g!=null){
					return g[property];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Changes the given css property to the given value.
		/// This style has the lowest priority.
		/// Only call this if nothing with a higher priority has claimed this property. I.e. be careful!
		/// </summary>
		/// <param name="property">CssProperty.</param>
		/// <param name="newValue">New value.</param>
		
		public void ChangeTagProperty(CssProperty property,Value newValue){
			// Tag values yield to any class value under the same !important rule. Passing on
			// through ChangeClassProperty also checks id and inline.
			Value c=GetClassStyle(property);
			
			if(c!=null){
				if(newValue==null || !newValue.Important || c.Important){
					// We'll just ignore the code below because the inline claimed this.
					return;
				}
			}
			
			ChangeClassProperty(property,newValue);
		}
		
		/// <summary>
		/// Changes the given css property to the given value.
		/// This style has the lowest priority.
		/// Only call this if nothing with a higher priority has claimed this property. I.e. be careful!
		/// </summary>
		/// <param name="cssProperty">Name of the property.</param>
		/// <param name="newValue">New value.</param>
		
		public void ChangeTagProperty(string cssProperty,Value newValue){
			CssProperty pr=CssProperties.Get(cssProperty);
			
			if(pr==null){
				return;
			}
			ChangeTagProperty(pr,newValue);
		}
		
		/// <summary>
		/// True if the specified point is contained inside this element.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>

		public bool Contains(int x, int y){
			// All edges are inclusive, and the box is the border box without margins. E.g.
			// OffsetLeft 10 and FullWidth 20 accept x from 10 to 30.
			if(x >= OffsetLeft && y >= OffsetTop && y <= OffsetTop + FullHeight && !(x > OffsetLeft + FullWidth)){
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets the x midpoint.
		/// </summary>
		/// <returns>The midpoint x.</returns>
		
		public float GetMidpointX(){
			// Uses PixelWidth, which includes margins, so this can differ from the centre of the
			// area Contains tests.
			return OffsetLeft+PixelWidth/2f;
		}
		
		/// <summary>
		/// Gets the midpoint y.
		/// </summary>
		/// <returns>The midpoint y.</returns>
		
		public float GetMidpointY(){
			return OffsetTop+PixelHeight/2f;
		}
		
		/// <summary>
		/// Only called when no parent node exists (usually <body/> when document's body changes).
		/// </summary>
		
		public void ParentChanged(){
			Element parent=Element.parentNode;
			
			// Do nothing if no parent:
			if(parent==null){
				return;
			}
			
			// Percentages are resolved against the parent's new inner size before inheritable
			// values are pulled across.
			ComputedStyle pStyle=parent.style.Computed;
			
			// Changing width/height on parent causes % defined sizes to change:
			SetParentDimension(pStyle.InnerWidth,true,pStyle);
			SetParentDimension(pStyle.InnerHeight,false,pStyle);
			
			// For all properties inherit whatever value the parent has.
			// Basically, parent changed so we need to get its new values.
			foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in pStyle.Properties){
				// ChangeParentProperty only acts where this style holds an inherit value.
				ChangeParentProperty(kvp.Key,kvp.Value);
			}
		}
		
		public int EndSpaceSize{
			get{
				if(Text==null){return 0;}
				return Text.EndSpaceSize;
			}
		}
		
		/// <summary>
		/// True if this element has a background.
		/// </summary>
		
		public bool HasBackground{
			get{
				return BGImage!=null || BGColour!=null;
			}
		}
		
		public bool IsOffset(){
			return PositionLeft!=0 || PositionTop!=0 || PositionRight!=0 || PositionBottom!=0;
		}
		
		/// <summary>
		/// The percentage visible defined by InnerWidth/width.
		/// </summary>
		/// <returns>The percentage visible (x axis).</returns>
		
		public float VisiblePercentageX(){
			// Float division never throws: a ContentWidth of 0 gives Infinity, or NaN if
			// InnerWidth is also 0.
			return (float)InnerWidth/(float)ContentWidth;
		}
		
		/// <summary>
		/// The percentage visible defined by InnerHeight/height.
		/// </summary>
		/// <returns>The percentage visible (y axis).</returns>
		
		public float VisiblePercentageY(){
			return (float)InnerHeight/(float)ContentHeight;
		}
		
		/// <summary>
		/// Called when the mouse is over this element.
		/// </summary>
		
		public bool Hover(){
			return SetModifier("hover");
		}
		
		/// <summary>
		/// Called when the mouse isn't over this element.
		/// </summary>
		
		public void Unhover(){
			// Goto base selector:
			UnsetModifier("hover");
		}
		
		/// <summary>Sets the given modifier on all selectors.</summary>
		
		public bool SetModifier(string modifier){
			// True if any selector carries the modifier afterwards. A selector only changes if the
			// document has a style for the modified name.
			bool got=false;
			
			if(SetModifier(SelectorType.ID,IDSelector,modifier)){
				got=true;
			}
			
			if(SetModifier(SelectorType.Tag,TagSelector,modifier)){
				got=true;
			}
			
			if(SetModifier(SelectorType.Class,ClassSelector,modifier)){
				got=true;
			}
			
			if(ExtraClassSelectors!=null){
				for(int i=ExtraClassSelectors.Length-1;i>=0;i--){
					if(SetModifier(SelectorType.Class,ExtraClassSelectors[i],modifier,i)){
						got=true;
					}
				}
			}
			
			return got;
		}
		
		private bool SetModifier(SelectorType type,string selector,string modifier){
			if(selector==null){
				return false;
			}
			
			if(selector.EndsWith(":"+modifier)){
				// Already got it.
				return true;
			}
			
			selector+=":"+modifier;
			
			// The base style isn't removed, so the modified style's values are applied over it.
			// Without a matching style, the selector stays as it was.
			if(AddStyle(selector,type)){
				switch(type){
					case SelectorType.ID:
						IDSelector=selector;
					break;
					case SelectorType.Class:
						ClassSelector=selector;
					break;
					case SelectorType.Tag:
						TagSelector=selector;
					break;
				}
				return true;
			}
			
			return false;
		}
		
		private bool SetModifier(SelectorType type,string selector,string modifier,int innerIndex){
			if(selector==null){
				return false;
			}
			
			// The already-applied check reads the stored entry at innerIndex, while the passed
			// selector is the one extended.
			string newSelector=ExtraClassSelectors[innerIndex];
		
			if(newSelector.EndsWith(":"+modifier)){
				// Already got it.
				return true;
			}
			
			selector+=":"+modifier;
			
			if(AddStyle(selector,type)){
				ExtraClassSelectors[innerIndex]=selector;
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Sets the given modifier on all selectors.
		/// </summary>
		
		public void UnsetModifier(string modifier){
			// Prefixed once here, so the private overloads receive ':hover' rather than 'hover'.
			modifier=":"+modifier;
			
			UnsetModifier(SelectorType.ID,IDSelector,modifier);
			UnsetModifier(SelectorType.Tag,TagSelector,modifier);
			
			// Removing a class style nulls each of its properties, even ones another class also
			// sets. So when extras exist, all class styles are removed together and then re-added.
			if(ExtraClassSelectors!=null){
				string sel=ClassSelector;
				
				if(sel!=null && sel.Contains(modifier)){
					UnsetClassModifier(modifier);
				}else if(ExtraClassSelectors!=null){
					// Loop through:
					for(int i=ExtraClassSelectors.Length-1;i>=0;i--){
						sel=ExtraClassSelectors[i];
				
						if(sel.Contains(modifier)){
							UnsetClassModifier(modifier);
							break;
						}
					}
				}
			}else{
				UnsetModifier(SelectorType.Class,ClassSelector,modifier);
			}
		}
		
		/// <summary>
		/// Extras are re-added before ClassSelector, so the primary class's values land last and
		/// win where both set a property.
		/// </summary>
		private void UnsetClassModifier(string modifier){
			if(ClassSelector!=null){
				RemoveStyle(ClassSelector,SelectorType.Class);
				
				if(ClassSelector.Contains(modifier)){
					// Cuts at the last ':', dropping only the final modifier, e.g. '.btn:hover'
					// becomes '.btn'.
					ClassSelector=ClassSelector.Substring(0,ClassSelector.LastIndexOf(":"));
				}
			}
			
			// Remove all extra style modifiers:
			for(int i=0;i<ExtraClassSelectors.Length;i++){
				string selector=ExtraClassSelectors[i];
				RemoveStyle(selector,SelectorType.Class);
				
				if(selector.Contains(modifier)){
					ExtraClassSelectors[i]=selector.Substring(0,selector.LastIndexOf(":"));
				}
			}
			
			// Reinstate base styles:
			for(int i=0;i<ExtraClassSelectors.Length;i++){
				AddStyle(ExtraClassSelectors[i],SelectorType.Class);
			}
			
			if(ClassSelector!=null){
				AddStyle(ClassSelector,SelectorType.Class);
			}
		}
		
		private void UnsetModifier(SelectorType type,string selector,string modifier){
			if(selector==null || !selector.Contains(modifier)){
				return;
			}
			
			// Strip modifier:
			selector=selector.Substring(0,selector.LastIndexOf(":"));
			// SetSelector removes the modified style's values and applies the base selector's
			// style.
			SetSelector(type,selector);
		}
		
		/// <summary>
		/// True if this element has the given modifier.
		/// </summary>
		
		public bool HasModifier(string modifier){
			modifier=":"+modifier;
			
			if(TagSelector!=null && TagSelector.Contains(modifier)){
				return true;
			}
			
			if(ClassSelector!=null && ClassSelector.Contains(modifier)){
				return true;
			}
			
			if(ExtraClassSelectors!=null){
				// Loop through:
				for(int i=ExtraClassSelectors.Length-1;i>=0;i--){
					string sel=ExtraClassSelectors[i];
				
					if(sel.Contains(modifier)){
						return true;
					}
				}
			}
			
			if(IDSelector!=null && IDSelector.Contains(modifier)){
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Changes the given selector type to its selector again, taking into account modifiers.
		/// </summary>
		
		public void RefreshSelector(SelectorType type){
			string addSelector=null;
			
			if(type==SelectorType.Tag){
				addSelector=TagSelector;
			}else if(type==SelectorType.Class){
				addSelector=ClassSelector;
			}else if(type==SelectorType.ID){
				addSelector=IDSelector;
			}
			
			if(addSelector==null){
				return;
			}
			
			// Make extra class styles active again:
			if(type==SelectorType.Class && ExtraClassSelectors!=null){
				for(int i=0;i<ExtraClassSelectors.Length;i++){
					AddStyle(ExtraClassSelectors[i],type);
				}
			}
			
			AddStyle(addSelector,type);
		}
		
		/// <summary>
		/// Sets each of the style's properties to null at this selector's level. A higher level
		/// that claims a property keeps it.
		/// </summary>
		public bool RemoveStyle(string selector,SelectorType type){
			SelectorStyle style=Element.Document.getStyleBySelector(selector);
			
			if(style==null){
				return false;
			}
			
			switch(type){
				case SelectorType.ID:
					foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in style.Properties){
						ChangeIDProperty(kvp.Key,null);
					}
				break;
				case SelectorType.Tag:
					foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in style.Properties){
						ChangeTagProperty(kvp.Key,null);
					}
				break;
				default:
					foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in style.Properties){
						ChangeClassProperty(kvp.Key,null);
					}
				break;
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns false and changes nothing when the document has no style for the selector.
		/// </summary>
		public bool AddStyle(string selector,SelectorType type){
			SelectorStyle style=Element.Document.getStyleBySelector(selector);
			
			if(style==null){
				// Unknown selector - it might just not be added yet.
				return false;
			}
			
			switch(type){
				case SelectorType.ID:
					foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in style.Properties){
						ChangeIDProperty(kvp.Key,kvp.Value);
					}
				break;
				case SelectorType.Tag:
					
					foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in style.Properties){
						ChangeTagProperty(kvp.Key,kvp.Value);
					}
				break;
				default:
					foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in style.Properties){
						ChangeClassProperty(kvp.Key,kvp.Value);
					}
				break;
			}
			
			return true;
		}
		
		public void SetSelector(SelectorType type,string value){
			// An empty selector is treated as no selector.
			if(value==string.Empty){
				value=null;
			}
			
			bool isMultiple=false;
			bool clearInnerSelectors=false;
			string remove=null;
			
			if(type==SelectorType.ID){
				// The same selector is a no-op, which avoids removing and re-applying an identical
				// style.
				if(value==IDSelector){
					// It's the same selector.
					return;
				}
				
				remove=IDSelector;
				IDSelector=value;
				
			}else if(type==SelectorType.Tag){
				
				if(value==TagSelector){
					// It's the same selector.
					return;
				}
				
				remove=TagSelector;
				TagSelector=value;
				
			}else{
				
				if(value==ClassSelector){
					// It's the same selector.
					return;
				}
				
				remove=ClassSelector;
				
				ClassSelector=value;
				
				// A space marks a multi-class value, which is split below.
				isMultiple=value!=null && value.Contains(" ");
				clearInnerSelectors=ExtraClassSelectors!=null;
			}
			
			// The old styles are removed before the new ones are added, so the old selector's
			// values don't remain.
			if(remove!=null){
				if(clearInnerSelectors){
					// Remove extra classes:
					for(int i=0;i<ExtraClassSelectors.Length;i++){
						string clName=ExtraClassSelectors[i];
						RemoveStyle(clName,type);
					}
					
					// Extras are rebuilt below only for a multi-class value.
					ExtraClassSelectors=null;
				}
				
				RemoveStyle(remove,type);
			}
			
			if(isMultiple){
				// E.g. '.a b c' gives ClassSelector '.c' and extras '.a' and '.b'. The first token
				// keeps its own prefix.
				string[] split=value.Split(' ');
				// Last one becomes the class (everything before it is ignored with dom3):
				ClassSelector="."+split[split.Length-1];
				
				// All extra class selectors:
				ExtraClassSelectors=new string[split.Length-1];
				
				for(int i=0;i<ExtraClassSelectors.Length;i++){
					string clName=split[i];
					
					// Empty tokens from repeated spaces are skipped, and their slot is left unset.
					if(clName==string.Empty){
						continue;
					}
					
					// First character, if no modifier is always "."
					if(i!=0){
						clName="."+clName;
					}
					
					ExtraClassSelectors[i]=clName;
					AddStyle(clName,type);
				}
				
				AddStyle(ClassSelector,type);
			}else{
				// Got its style then:
				AddStyle(value,type);
			}
		}
		
		/// <summary>
		/// This is called by the parent when it wants this style to change a property to its own specification.
		/// This method is allowed to override existing property values.
		/// </summary>
		
		public void ChangeParentProperty(CssProperty property,Value newValue){
			if(Element.Handler.IsIsolated && property.IsWidthOrHeight){
				// Isolated from parent layout; no need to inherit width/height from it.
				return;
			}
			
			Value c=this[property];
			
			if(c==null){
				// Parent has a property that this doesn't - irrelevant!
				return;
			}
			
			// Only inherit values follow the parent. Any other value the child holds is left as
			// is.
			if(c.Type==ValueType.Inherit){
				// If it wants to inherit, apply the new value then:
				c.InheritFrom(newValue);
				
				// c is the stored instance, so ChangeProperty re-applies it and passes it on to
				// this element's children.
				ChangeProperty(property,c);
			}
		}
		
		
		/// <summary>
		/// Gets the given property from the style by its id.
		/// Do not use Element.Style otherwise you'll create an element style for every element needlessly.
		/// </summary>
		/// <returns>The value or null if it isn't found.</returns>
		/// <param name="property">Property.</param>
		
		public Value GetLocalStyle(string property){
			CssProperty pr=CssProperties.Get(property);
			
			if(pr==null){
				return null;
			}
			
			return Element.style[pr];
		}
			
				
		/// <summary>
		/// Gets the given property from the style by its id.
		/// Do not use Element.Style otherwise you'll create an element style for every element needlessly.
		/// </summary>
		/// <returns>The value or null if it isn't found.</returns>
		/// <param name="property">Property.</param>
		
		public Value GetLocalStyle(CssProperty property){
			return Element.style[property];
		}
			
		/// <summary>
		/// This is the primary method used to change a css property.
		/// </summary>
		
		public void ChangeProperty(CssProperty property,Value newValue){
			// Central write path. It stores the value, applies it to this style and notifies every
			// child.
			Value oldValue=this[property];
			
			// Removing an absent property does nothing.
			if(newValue==null && oldValue==null){
				return;
			}
			
			if(newValue!=oldValue){
				// New value instance + request its content.
				if(newValue!=null && !newValue.IsAbsolute()){
					newValue=newValue.Copy();
					newValue.MakeAbsolute(property,Element);
				}
				// A different but equal instance stops here, with no Apply and no child
				// notification.
				if(newValue!=null && oldValue!=null && newValue.Equals(oldValue)){
					return;
				}
				
				this[property]=newValue;
			}
			
			// Also reached when the same stored instance is passed back in (after inheriting or %
			// baking), so Apply runs again. A null newValue reaches Apply too.
			property.Apply(this,newValue);
			
			// Tell all childNodes that something changed:
			System.Collections.Generic.List<Element> childNodes=Element.childNodes;
				
			if(childNodes!=null){
				for(int i=0;i<childNodes.Count;i++){
							
					// Call from parent's computed style:
					childNodes[i].Style.Computed.ChangeParentProperty(property,newValue);
				}
			}
		}
		
		/// <summary>
		/// If display has changed to/from inline.
		/// </summary>
		
		public void EnforceNoInline(){
			// Only a border or background forces a box, and the check below promotes Inline alone.
			// Block and other display types are left unchanged.
			if(Border==null && BGColour==null && BGImage==null){
				// All absent therefore no need to enforce. Box only required if inline-block can be used.
				return;
			}
			
			if(Display==DisplayType.Inline){
				Display=DisplayType.InlineBlock;
			}
		}
		
		/// <summary>
		/// Creates a default transform if one doesn't exist.
		/// Does nothing if newValue is null and no transform exists.
		/// </summary>
		
		public bool SetupTransform(Value newValue){
			// Returns whether a transform exists afterwards. A null value never creates one but
			// keeps an existing one.
			if(Transform==null){
				if(newValue==null){
					return false;
				}
				
				Transform=new Transformation();
				
			}
			return true;
		}
		
		/// <summary>
		/// True if the given overflow type demands its own scrollbar.
		/// </summary>
		
		private bool NeedsScrollbar(OverflowType type){
			return type==OverflowType.Auto || type==OverflowType.Scroll;
		}
		
		private InputTag MakeScrollbar(bool horizontal){
			string h=horizontal?"h":"v";
			
			// Built from markup as an 'hscroll' or 'vscroll' input with this element as parent.
			// The cast expects that handler to be an InputTag.
			Element scrollbarElement=new Element("<input type='"+h+"scroll'>",Element);
			
			// Return it:
			return (InputTag)scrollbarElement.Handler;
		}
		
		/// <summary>
		/// Call this to reset all scrollbars. 
		/// </summary>
		
		public void ResetScrollbars(){
			bool hadH=Element.HorizontalScrollbar!=null;
			bool hadV=Element.VerticalScrollbar!=null;
			
			bool wantsH=NeedsScrollbar(OverflowX);
			bool wantsV=NeedsScrollbar(OverflowY);
			
			// If the wanted axes already match, the existing scrollbars are kept and no layout is
			// requested.
			if(hadH==wantsH && hadV==wantsV){
				return;
			}
			
			// Past this point both axes are rebuilt, so a scrollbar that was already wanted is
			// replaced by a new instance.
			if(!wantsH){
				Element.HScrollbar=false;
				Element.HorizontalScrollbar=null;
			}else{
				// Make ondemand:
				Element.HorizontalScrollbar=MakeScrollbar(true);
				Element.HScrollbar=true;
			}
			
			if(!wantsV){
				Element.VScrollbar=false;
				Element.VerticalScrollbar=null;
			}else{
				// Make ondemand:
				Element.VerticalScrollbar=MakeScrollbar(false);
				Element.VScrollbar=true;
			}
			
			RequestLayout();
		}

		public void SetPixelWidth(bool tellHandler){
			
			// NOTE: Assumes this is block display.
			
			if(Display==DisplayType.Block && !FixedWidth){
				Element element=Element.parentNode;
				
				if(element==null){
					InnerWidth=0;
				}else{
					InnerWidth=element.Style.Computed.InnerWidth;
				}
				
				// Inner width is complete box width, including borders, margins and padding.
				// Remove padding:
				InnerWidth+= -PaddingLeft - PaddingRight;
				
				// Remove border:
				if(Border!=null){
					InnerWidth-=Border.WidthLeft + Border.WidthRight;
				}
			}
			
			// The maximum is applied, then the minimum, so if MinimumWidth exceeds MaximumWidth
			// the minimum wins.
			if(InnerWidth>MaximumWidth){
				InnerWidth=MaximumWidth;
			}
			
			if(InnerWidth<MinimumWidth){
				InnerWidth=MinimumWidth;
			}
			
			PaddedWidth=InnerWidth + PaddingRight;
			// Relies on StyleOffsetLeft holding PaddingLeft + BorderLeft, as SetSize sets it. E.g.
			// inner 100, padding 5+5, border 2+2 and margin 10+10 give PixelWidth 134, PaddedWidth
			// 110 and FullWidth 114.
			PixelWidth=PaddedWidth + StyleOffsetLeft + MarginRight + MarginLeft;
			
			PaddedWidth+=PaddingLeft;
			
			if(Border!=null){
				PixelWidth+=Border.WidthRight;
			}
			
			FullWidth=PaddedWidth;
			
			if(Border!=null){
				FullWidth+=Border.WidthLeft + Border.WidthRight;
			}
			
			if(tellHandler){
				// Changed callback:
				Element.Handler.WidthChanged();
			}
		}
		
		public void SetPixelHeight(bool tellHandler){
			
			// The following stuff is affected by overflow:
			// Eg if height = 0px, content width = 10px, inner height = 0px, PixelHeight still = PaddingTop + PaddingBottom + BorderTop + BorderBottom.
			// As a result, child elements are now over the top of this block element, unless it is of type 'display:block' which takes up the whole space.

			// Note: a 'display:inline-block' without a set height will leave ContentHeight incorrect, since an inline block's 'calculated height value'
			// will just be the InnerHeight.
			
			// Check the maximum. Maximum is the final authority.
			if(InnerHeight>MaximumHeight){
				// Apply:
				InnerHeight=MaximumHeight;
				// Box is culled.
			}
			
			PaddedHeight=InnerHeight + PaddingBottom;
			
			// Same scheme as width. E.g. inner 50, padding 3+3, border 1+1 and margin 4+4 give
			// PixelHeight 66, PaddedHeight 56 and FullHeight 58.
			PixelHeight= PaddedHeight + StyleOffsetTop + MarginBottom + MarginTop;
			
			PaddedHeight+=PaddingTop;
			
			if(Border!=null){
				PixelHeight+=Border.WidthBottom;
			}
			
			FullHeight=PaddedHeight;
			
			if(Border!=null){
				FullHeight+=Border.WidthTop + Border.WidthBottom;
			}
			
			if(tellHandler){
				// Changed callback:
				Element.Handler.HeightChanged();
			}
		}
		
		public void SetSize(){
			
			// Border widths are cached first, because StyleOffset* and the pixel sizes read them.
			if(Border!=null){
				BorderTop=Border.WidthTop;
				BorderLeft=Border.WidthLeft;
			}else{
				BorderTop=BorderLeft=0;
			}
			
			StyleOffsetTop=PaddingTop+BorderTop;
			StyleOffsetLeft=PaddingLeft+BorderLeft;
			
			// StyleOffset* must hold padding + border, with no scroll, for PixelWidth and
			// PixelHeight to come out right.
			SetPixelWidth(true);
			SetPixelHeight(true);
			
			// Scroll offset is applied after because it only affects the inner content.
			StyleOffsetTop-=ScrollTop;
			// E.g. padding 4, border 1 and ScrollTop 20 give StyleOffsetTop 5 during sizing, then
			// -15.
			StyleOffsetLeft-=ScrollLeft;
		}

		/// <summary>
		/// Requests a repaint of this style.
		/// </summary>
		
		public void RequestTransform(){
			Element.Document.Renderer.RequestPaint(Element.Style);
		}

		/// <summary>
		/// Requests a complete layout diff.
		/// </summary>
		
		public void RequestLayout(){
			Element.Document.Renderer.RequestLayout();
		}
		
		/// <summary>
		/// Sets the parent dimensions, thereby potentially changing % sized properties.
		/// </summary>
		/// <param name="dimension">Either InnerWidth or InnerHeight.</param>
		/// <param name="isWidth">True if 'InnerWidth'.</param>
		/// <param name="parent">The parent style.</param>
		
		public void SetParentDimension(int dimension,bool isWidth,ComputedStyle parent){
			
			if(isWidth){
				// Percentages resolve against the given size less this element's padding on that
				// axis. E.g. 300 with padding 10+10 resolves against 280.
				dimension-=PaddingLeft + PaddingRight;
			}else{
				dimension-=PaddingTop + PaddingBottom;
			}
			
			foreach(System.Collections.Generic.KeyValuePair<CssProperty,Value> kvp in Properties){
				Value value=kvp.Value;
				
				if(value==null){
					// Odd. Not meant to be stored if its null.
					continue;
				}
				
				if(value.Type==ValueType.Inherit){
					// Inherit should ensure any % values are absolute already.
					continue;
				}
				
				if(value.IsAbsolute()){
					// All units absolute (note: this isn't necessarily in pixels).
					// Note that css variables set the absolute state back to false.
					continue;
				}
				
				// Get the property:
				CssProperty property=kvp.Key;
				
				// A percentage resolves only on its own axis: IsXProperty values on width, all
				// others on height.
				if(value.Type==ValueType.Percentage){
					// Relevant only if the axes match:
					if(property.IsXProperty){
						if(!isWidth){
							continue;
						}
					}else if(isWidth){
						continue;
					}
					
					// Set its actual pixel size:
					value.BakePX(dimension);
					
					// Apply the change to this element:
					ChangeProperty(property,value);
				}else if(value.InnerValues!=null){
					// Can contain % values.
					
					// 0 values are x, and odd values are y.
					// We only want to convert the relevant values.
					int start=isWidth?0:1;	
					
					for(int i=start;i<value.InnerValues.Length;i+=2){
						Value inner=value.InnerValues[i];
						
						if(inner.Type==ValueType.Percentage){
							inner.BakePX(dimension);
						}
					}
					
					// Yes, even if the values didn't change:
					ChangeProperty(property,value);
				}
			}
			
			if(isWidth){
				
				// A fixed width or height skips both re-sizing and the child updates.
				if(!FixedWidth){
					
					// Only a block recomputes its own width before its children use it.
					if(Display==DisplayType.Block){
						SetPixelWidth(true);
						Element.SetWidthForKids(this);
					}else{
						// Setting the inner width of a non block element - these all stretch to fit inside a parent.
						Element.SetWidthForKids(parent);
					}
					
				}
				
			}else if(!FixedHeight){
				// Setting the inner height of an element.
				Element.SetHeightForKids(parent);
			}
		}
		
		/// <summary>
		/// Repaints this style - e.g. background or colour has changed.
		/// </summary>
		
		public void Repaint(){
			// Hidden or display:none content drops its blocks instead of painting.
			if(Display==DisplayType.None || Visibility==VisibilityType.Hidden){
				ClearBlocks();
				return;
			}
			
			if(BGColour!=null){
				BGColour.Paint();
			}
			
			if(Border!=null){
				Border.Paint();
			}
			
			if(BGImage!=null){
				BGImage.Paint();
			}
			
			if(Text!=null){
				Text.Paint();
			}
			
			// Transform at end:
			if(Transform!=null && Transform.Changed){
				ApplyTransform();
			}
		}

		/// <summary>
		/// The matrix is recalculated first because every part below uses it. The method then
		/// recurses through all descendants.
		/// </summary>
		protected void ApplyTransform(){
			
			// Regenerate final matrix:
			if(Transform!=null){
				Transform.RecalculateMatrix(this);
			}

			if(BGColour!=null){
				BGColour.ApplyTransform();
			}
			
			if(Border!=null){
				Border.ApplyBorderTransform();
			}
			
			if(BGImage!=null){
				BGImage.ApplyTransform();
			}
			
			if(Text!=null){
				Text.ApplyTransform();
			}
						
			// Do kids.
			System.Collections.Generic.List<Element> childNodes = Element.childNodes;
			
			if(childNodes!=null){
				
				for(int i=0;i<childNodes.Count;i++){
					
					// Call from parent's computed style:
					childNodes[i].Style.Computed.ApplyTransform();
				}
				
			}
			
		}
		
		/// <summary>
		/// Clears all property content blocks (e.g. text).
		/// </summary>
		
		public void ClearBlocks(){
			
			if(Border!=null){
				Border.ClearBlocks();
			}

			if(BGColour!=null){
				BGColour.ClearBlocks();
			}
			
			if(BGImage!=null){
				BGImage.ClearBlocks();
			}
			
			if(Text!=null){
				Text.ClearBlocks();
			}
			
		}
		
		/// <summary>
		/// And applies transform immediately afterwards.
		/// </summary>
		
		public void Render(){
			
			// Hidden elements render nothing and skip OnLayout.
			if(Display==DisplayType.None || Visibility==VisibilityType.Hidden){
				return;
			}
			
			// Trigger any 'run on layout' tasks.
			Element.Handler.OnLayout();
			
			// Apply transform after render:
			Transformation transform=Element.Document.Renderer.Transformations.Last;
			
			// Draw order is border, background colour, background image, then text. A border with
			// corners is finished last, after the text, using BorderTransform.
			if(Border!=null){
				Border.Render();
				
				if(Border.Corners==null){
					// Must be after render.
					Border.Transform(transform);
				}
			}
			
			if(BGColour!=null){
				BGColour.Render();
				
				// Must be after render.
				BGColour.Transform(transform);
			}
			
			if(BGImage!=null){
				BGImage.Render();
				
				// Must be after render.
				BGImage.Transform(transform);
			}
			
			if(Text!=null){
				Text.Render();
				
				// Must be after render.
				Text.Transform(transform);
			}
			
			if(Border!=null && Border.Corners!=null){
				Border.RenderCorners();
				// Must be after render.
				Border.BorderTransform(transform);
			}
		}
		
	}
	
}
