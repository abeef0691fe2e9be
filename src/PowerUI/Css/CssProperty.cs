namespace PowerUI.Css{
	
	/// <summary>
	/// Base class for css properties.
	/// </summary>
	
	public class CssProperty{
		public ValueType Type=ValueType.Null;
		public string Name;
		/// <summary>True if this is a textual property.</summary>
		public bool IsTextual;
		/// <summary>
		/// Picks the axis SetParentDimension resolves this property's percentages against: width if
		/// set, height otherwise.
		/// </summary>
		public bool IsXProperty;
		/// <summary>True if this is a height/width property.</summary>
		public bool IsWidthOrHeight;
		
		public CssProperty(){}
		
		/// <summary>
		/// Gets an array of css properties, all of which refer to this instance.
		/// Usually just returns an array with 1 entry in it, like 'width' only.
		/// Check 'padding' to see how this can write an array with 4 entries, one for each side.
		/// </summary>
		/// <returns>An array of properties.</returns>
		
		public virtual string[] GetProperties(){
			// With a null result CssProperties.Add refuses to register the property.
			return null;
		}
		
		/// <summary>
		/// Applies this property on the given style.
		/// A property gets applied whenever it changes.
		/// </summary>
		/// <param name="style">The style.</param>
		
		public virtual void Apply(ComputedStyle style,Value value){
			
		}
		
		/// <summary>
		/// Sets the default value used by this property.
		/// </summary>
		/// <param name="value">The value to write too.</param>
		
		public virtual void SetDefault(Value value, ValueType type){
			// Default is null.
			// Note that a null value means that the parent style will call ChangeParentStyle
			// on all of its child properties.
			value.Set(string.Empty,type);
		}
		
		/// <summary>
		/// Created on first use, which may also promote an inline element to inline-block. Changed
		/// is set on every call.
		/// </summary>
		public BackgroundImage GetBackground(ComputedStyle style){
			BackgroundImage image=style.BGImage;
			
			if(image==null){
				style.BGImage=image=new BackgroundImage(style.Element);
				style.EnforceNoInline();
			}
			
			image.Changed=true;
			return image;
		}
		
		
		/// <summary>
		/// Gets the border style to be applied. Returns null if None.
		/// </summary>
		
		public BorderProperty GetBorder(ComputedStyle style){
			BorderProperty border=style.Border;
			
			if(border==null){
				style.Border=border=new BorderProperty(style.Element);
				style.EnforceNoInline();
			}
			
			border.Changed=true;
			return border;
		}
		
		/// <summary>
		/// Gets the textual background to be applied. Returns null if this element doesn't allow text.
		/// </summary>
		
		public TextRenderingProperty GetText(ComputedStyle style){
			// Never creates one, so this stays null when the style has no text.
			TextRenderingProperty text=style.Text;
			
			if(text!=null){
				text.Changed=true;
			}
			return text;
		}
		
	}
	
}
