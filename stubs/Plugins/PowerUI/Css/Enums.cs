// Stand-in for PowerUI's css enums (Kulestar's PowerUI).
namespace PowerUI.Css{
	
	public enum SelectorType{Tag,Class,ID}
	
	public enum DisplayType{None,Inline,Block,InlineBlock}
	
	public enum OverflowType{Visible,Hidden,Scroll,Auto}
	
	public enum VisibilityType{Visible,Hidden}
	
	public enum HorizontalAlignType{Auto,Left,Center,Right,Justify}
	
	public enum DirectionType{LTR,RTL}
	
	public enum PositionType{Static,Relative,Absolute,Fixed}
	
	public enum VerticalAlignType{Baseline,Top,Middle,Bottom}
	
	public enum WhiteSpaceType{Normal,NoWrap,Pre}
	
	/// <summary>The kind of a css value.</summary>
	public enum ValueType{Null,Text,Pixels,Percentage,Inherit,Set}
	
}
