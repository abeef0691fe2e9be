/*
 * Draws a vertical IMGUI scroll bar using a one-pixel white texture tinted in two colors, and
 * turns the thumb's position into listScroll.y for the caller's scroll view. The caller passes
 * mouse positions to CheckMouse, which records the Y of any position inside scrollRectFudge, and
 * calls DrawScrollBar on every GUI pass. DrawScrollBar centers the thumb on that Y, or on a row
 * queued by JumpTo, clamps it inside scrollRect, and stores the clamped center back. With moveDown
 * set, five seconds without new input push the thumb to the bottom.
 */
using UnityEngine;
using System;

public class ctgScrollBar {
	public float scrollBarMouseY;
	private Color scrollBarColor = new Color(0.0f,0.30f,0.40f,1.0f);
	private Color scrollBarColorOff = new Color(0.0f,0.23f,0.30f,0.50f);
	private Texture2D whiteTex;
	public Rect scrollRect = new Rect(0,0,1,1);
	public Rect scrollRectFudge = new Rect(0,0,1,1);
	public Vector2 listScroll = Vector2.zero;
	/// <summary>
	/// Starts a day in the past, so with moveDown the first draw already counts as idle and the
	/// thumb sits at the bottom.
	/// </summary>
	public DateTime clickedDateTime = (DateTime.Now.AddDays(-1));
	private bool moveDown;
	private int rowsThatFit;
	private float rowHeight;
	private float xScale = 1;
	private float yScale = 1;
	/// <summary>
	/// A value of -1 means no jump is pending; DrawScrollBar uses the row once and then resets it.
	/// </summary>
	private int jumpTo = -1;

	public ctgScrollBar(bool moveDown) {
		this.moveDown = moveDown;
		// The texture is white so that GUI.color alone decides the color drawn for both the track
		// and the thumb.
		whiteTex = new Texture2D(1,1, TextureFormat.ARGB32,false);
		Color clrFade = Color.white;
		clrFade.a = 1f;
		whiteTex.SetPixel(0, 0, clrFade);
        whiteTex.Apply();

	}
	public void CheckMouse(Vector2 mousePos){
		// Positions outside scrollRectFudge are ignored. Refreshing clickedDateTime restarts the
		// five-second idle timer used when moveDown is set.
		if (scrollRectFudge.Contains(mousePos)) {
			scrollBarMouseY = mousePos.y;
			clickedDateTime = DateTime.Now;
			
		}

	}
	public void JumpTo(int row){
		jumpTo = row;
	}

	public void DrawScrollBar(int rowsThatFit,int totalRowsDisplayed, float rowHeight, float xScale,float yScale) {
		// Content height in pixels: for example, rowHeight 20, yScale 1 and 50 rows give 1000.
		float insideHeight = rowHeight * yScale * totalRowsDisplayed;
		DrawScrollBar(insideHeight, rowsThatFit, totalRowsDisplayed, rowHeight, xScale, yScale); 
	}
	public void DrawScrollBar(float insideHeight, int rowsThatFit,int totalRowsDisplayed, float rowHeight, float xScale,float yScale){
		this.rowsThatFit = rowsThatFit;
		this.rowHeight = rowHeight;
		this.xScale = xScale;
		this.yScale = yScale;
		// A caller passing zero or a negative height gets the same row-based product as the other
		// overload.
		if (insideHeight <= 0) {
			insideHeight = rowHeight * yScale * totalRowsDisplayed;
		}
		Texture2D moveTex = whiteTex;

		GUI.color = scrollBarColorOff;
		GUI.DrawTexture(scrollRect,moveTex);
		GUI.color= Color.white;
		// When every row fits, only the track is drawn and the stored Y is reset; listScroll is
		// left as it was.
		if (totalRowsDisplayed <= rowsThatFit) {
			scrollBarMouseY = 0;
			return;
		}
		// The thumb height is the track height times rowsThatFit/totalRows: 10 of 50 rows on a
		// 200-pixel track gives a 40-pixel thumb.
		float percVisible = (float)totalRowsDisplayed/(float)rowsThatFit;
		float percPos = 1/percVisible;
		float height = scrollRect.height*percPos;
		Rect moveRect = new Rect(scrollRect);
		moveRect.height = height;
		if (moveDown) {
			TimeSpan passed = DateTime.Now.Subtract(clickedDateTime);
			double seconds = passed.TotalSeconds;
			if (seconds > 5){
				scrollBarMouseY = Screen.height;
			}
		}
		// Zero means no position has been recorded, so the thumb stays where the copy of
		// scrollRect put it, at the top of the track.
		if (scrollBarMouseY!= 0) {
			float newHeight = scrollBarMouseY-(moveRect.height/2);
			moveRect.y = newHeight;
		}
		// Maps the row's content offset onto the track and centers the thumb there. For example,
		// row 25, rowHeight 20, yScale 1, insideHeight 1000 and a 200-pixel track give ratio 0.2
		// and jumpY 100, so the thumb top is track y + 80.
		if (jumpTo >= 0) {
			if (insideHeight > 0) {
				float ratio = scrollRect.height / insideHeight;
				float jumpY = ((float)jumpTo) * rowHeight * yScale * ratio;
				moveRect.y = scrollRect.y + jumpY - (moveRect.height/2f);
			}
			jumpTo = -1;
		}
		// Keeps the thumb inside the track. The bottom is checked first, so an oversized thumb
		// ends up aligned to the top.
		if (moveRect.yMax > scrollRect.yMax) {
			float newHeight = scrollRect.yMax - moveRect.height;
			moveRect.y = newHeight;
		}
		if (moveRect.y < scrollRect.y) {
			moveRect.y = scrollRect.y;
		}
		// Storing the clamped center lets the next draw start from a valid position even without
		// new mouse input.
		scrollBarMouseY  = moveRect.center.y;
		GUI.color = scrollBarColor;
		GUI.DrawTexture(moveRect,moveTex);
		GUI.color= Color.white;
		// The thumb's offset from the track top, scaled to content pixels: 100 of 200 track pixels
		// with 1000 content pixels gives listScroll.y 500.
		float percScrolled = Mathf.Clamp((moveRect.y-scrollRect.y),0,scrollRect.height);
		float fudgeScroll = 0; 
		listScroll.y = ((percScrolled+fudgeScroll)*(insideHeight/scrollRect.height));

		
	}
}
