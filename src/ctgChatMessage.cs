/*
 * Holds one chat line whose text may contain the placeholders %1 and %2, stands up to two object
 * names in for them, and renders the result as plain text, a format string, Unity rich text, HTML
 * or a row of GUILayout labels. Every constructor goes through Init, which resets the display
 * timer to the full 60 seconds and stamps the local creation time. A caller is expected to call
 * Fade with elapsed time; the alpha helpers then fade the message out over its last second, and
 * WillDisplay reports when it should stop being shown. The plain, rich-text, HTML and time strings
 * are built on first request and cached, so later edits to message, names or colours do not show
 * up in them.
 */
using UnityEngine;
using System;

public class ctgChatMessage
{
    public string chatMsgID;
    public DateTime dateAdded;

    /// <summary>
    /// Transparent black (0,0,0,0), the value NullColor returns, means "no colour" throughout;
    /// comparisons against NullColor decide whether a colour tag or span is emitted.
    /// </summary>
    public Color messageColor = Color.white;
    public string message = string.Empty;

    public string objectName1 = string.Empty;
    public Color objectColor1 = new Color(0, 0, 0, 0);

    public string objectName2 = string.Empty;
    public Color objectColor2 = new Color(0, 0, 0, 0);

    /// <summary>
    /// Full lifetime in seconds; Fade clamps the remaining time into the range 0 to this value.
    /// </summary>
    private float displayMessageTime = 60.0f;
    /// <summary>
    /// The 30 here never survives construction, because Init always copies displayMessageTime (60)
    /// into it.
    /// </summary>
    public float displayMessageTimeLeft = 30.0f;

    public string consoleName = string.Empty;

	/// <summary>
	/// Render caches: an empty string means "not built yet", so a result that really is empty is
	/// rebuilt on every call.
	/// </summary>
	private string richText = string.Empty;
	private string plainText = string.Empty;
	private string timeString = string.Empty;
	private string html = string.Empty;

    // Init
    public ctgChatMessage(string message)
    {
        Init(message, Color.white,
             string.Empty, NullColor(),
             string.Empty, NullColor());
    }

    // Init
    public ctgChatMessage(string message, Color messageColor)
    {
        Init(message, messageColor,
             string.Empty, NullColor(),
             string.Empty, NullColor());
    }

    // Init
    public ctgChatMessage(string message, Color messageColor, ctgStats object1Stats)
    {
        // object1Stats must be non-null; the name colour comes from its tag via UIHelper.TagColor.
        Init(message, messageColor, 
            object1Stats.objectName, UIHelper.TagColor(object1Stats.tag),
            string.Empty, NullColor());
    }

    // Init
    public ctgChatMessage(string message, Color messageColor, ctgStats object1Stats, ctgStats object2Stats)
    {
        Init(message, messageColor, 
            object1Stats.objectName, UIHelper.TagColor(object1Stats.tag),
            object2Stats.objectName, UIHelper.TagColor(object2Stats.tag));
    }

    // Init
    public ctgChatMessage(string message, Color messageColor, string object1Name, string object2Name)
	{
    	// Both names get NullColor, so rich text, HTML and GUI output show them without their own
    	// colour.
    	Init(message, messageColor, 
             object1Name, NullColor(),
			 object2Name, NullColor());
	}
	
	// Init
    public ctgChatMessage(string message, 
		string objectName1, string objectTag1,
		string objectName2, string obejctTag2)
    {
    	Init(message, Color.white, 
			 objectName1, UIHelper.TagColor(objectTag1),
    	     objectName2, UIHelper.TagColor(obejctTag2));
    }

    // Init
	public ctgChatMessage(string message, 
		Color messageColor,
		string objectName1, Color objectColor1,
		string objectName2, Color objectColor2)
	{
		Init(message, messageColor, objectName1, objectColor1, objectName2, objectColor2);
	}

    // NullColor
    public static Color NullColor()
    {
        return new Color(0, 0, 0, 0);
    }

    // Init
	private void Init(string message, 
		Color messageColor,
        string objectName1, Color objectColor1,
        string objectName2, Color objectColor2)
    {
		// The ID starts empty on every construction.
		this.chatMsgID = string.Empty;

        this.displayMessageTimeLeft = this.displayMessageTime;

        this.message = message;
        this.messageColor = messageColor;

        this.objectName1 = objectName1;
        this.objectColor1 = objectColor1;

        this.objectName2 = objectName2;
        this.objectColor2 = objectColor2;

        // Local time; TimeToString turns it into hours and minutes.
        this.dateAdded = DateTime.Now;
    }   

    // Fade
    public void Fade(float deltaTime)
    {
        // Example: with 0.5 s left and deltaTime 0.8 the value drops to -0.3 and is clamped to 0,
        // after which WillDisplay returns false; a negative deltaTime can raise it, but never
        // above 60.
        this.displayMessageTimeLeft = Mathf.Clamp(this.displayMessageTimeLeft -= deltaTime, 0, this.displayMessageTime);
    }

    // AlphaFloat
    public float AlphaFloat()
    {
        // Full opacity until under one second remains, then opacity equals the seconds left, e.g.
        // 0.25 s gives 0.25.
        if (this.displayMessageTimeLeft < 1.0f)
        {
            return this.displayMessageTimeLeft;
        }

        return 1.0f;
    }

    // Alpha
    public Color Alpha()
    {
        // White with the fade alpha, usable as a tint that only affects transparency.
        Color c = Color.white;

        if (this.displayMessageTimeLeft < 1.0f)
        {
            c.a = this.displayMessageTimeLeft;
        }

        return c;
    }

    // WithAlpha
    public Color WithAlpha(Color c)
    {
        // Keeps the colour's RGB and its own alpha until the last second, when alpha is replaced
        // by the time left.
        if (this.displayMessageTimeLeft < 1.0f)
        {
            c.a = this.displayMessageTimeLeft;
        }

        return c;
    }

    // WillDisplay
    public bool WillDisplay()
    {
        // Whitespace-only text never displays.
        if (this.message.Trim() == string.Empty)
        {
            return false;
        }

        if (this.displayMessageTimeLeft <= 0)
        {
            return false;
        }

        return true;
    }

    // TimeToString
    public string TimeToString()
    {
        // dateAdded is set once in Init, so the cached string stays correct. Example: 9:05 becomes
        // "09:05" after both parts are zero-padded to two digits.
        if (this.timeString != string.Empty)
        {
            return this.timeString;
        }

        string hour = this.dateAdded.Hour.ToString();

        if (hour.Length == 1)
        {
            hour = "0" + hour;
        }

        string minute = this.dateAdded.Minute.ToString();

        if (minute.Length == 1)
        {
            minute = "0" + minute;
        }

        this.timeString = hour + ":" + minute;
        return this.timeString;
    }

    // StringFormat
    public string StringFormat()
    {
        // Braces are doubled first so literal braces survive string.Format, and the placeholders
        // are turned into {0} and {1} afterwards so they are not doubled. Example: "Hit {x} by %1"
        // becomes "Hit {{x}} by {0}", which formats back to "Hit {x} by " plus objectName1.
        string s = message.Replace("{", "{{").Replace("}", "}}").Replace("%1", "{0}").Replace("%2", "{1}");
                
        return string.Format(s, this.objectName1, this.objectName2);
    }

    /// <summary>
    /// Replaces every occurrence of %1 and %2 with the bare names, without colour markup.
    /// </summary>
    public string ToPlainText()
    {
		if (this.plainText != string.Empty)
		{
			return this.plainText;
		}

        string s = this.message;

        s = s.Replace("%1", this.objectName1);
        s = s.Replace("%2", this.objectName2);
		
		this.plainText = s;
        return this.plainText;
    }

    // ToRichText
    public string ToRichText()
    {
		if (this.richText != string.Empty)
		{
			return this.richText;
		}

        string s = this.message;

        //-----------------------------------------------------------------
        //
        // position1
        //
        if (this.objectColor1 == NullColor())
        {
            s = s.Replace("%1", this.objectName1);
        }
        else
        {
            // The name is wrapped in a Unity rich-text colour tag built from UIHelper.ColorToHex;
            // unlike ToHTML, the name is not escaped.
            s = s.Replace("%1", "<color=" + UIHelper.ColorToHex(this.objectColor1)+">" + this.objectName1 + "</color>");
        }

        //-----------------------------------------------------------------
        //
        // position2
        //
        if (this.objectColor2 == NullColor())
        {
            s = s.Replace("%2", this.objectName2);
        }
        else
        {
            s = s.Replace("%2", "<color=" + UIHelper.ColorToHex(this.objectColor2)+">" + this.objectName2 + "</color>");
        }

        //-----------------------------------------------------------------
        //
        // messageColor
        //
        if (this.messageColor != NullColor())
        {
            // The whole string is wrapped last, so the message colour applies to the text around
            // the names while each inner name tag overrides it for the name itself.
            s = "<color=" + UIHelper.ColorToHex(this.messageColor) + ">" + s + "</color>";
        }

		this.richText = s;
        return this.richText;
    }

    // ToHTML
    public string ToHTML()
    {
		if (this.html != string.Empty)
		{
			return this.html;
		}

		string s = this.message;

        //-----------------------------------------------------------------
        //
        // position1
        //
        string name1 = string.Empty;
        // A null name becomes an empty string here instead of failing in Replace.
        if (this.objectName1 != null)
        {
            // Angle brackets in the names are turned into entities, so a name renders as literal
            // text inside the markup.
            name1 = this.objectName1.Replace("<", "&lt;").Replace(">", "&gt;");
        }

        if (this.objectColor1 == NullColor())
        {
            s = s.Replace("%1", name1);
        }
        else
        {
            s = s.Replace("%1", "<span style=\"color:" + UIHelper.ColorToHex(this.objectColor1) + ";\">" + name1 + "</span>");
        }

        //-----------------------------------------------------------------
        //
        // position2
        //
        string name2 = string.Empty;
        if (this.objectName2 != null)
        {
            name2 = this.objectName2.Replace("<", "&lt;").Replace(">", "&gt;");
        }

        if (this.objectColor2 == NullColor())
        {
            s = s.Replace("%2", name2);
        }
        else
        {
            s = s.Replace("%2", "<span style=\"color:" + UIHelper.ColorToHex(this.objectColor2) + ";\">" + name2 + "</span>");
        }

        //-----------------------------------------------------------------
        //
        // messageColor
        //
        if (this.messageColor != NullColor())
        {
            // Same nesting as in ToRichText: the outer span colours the body, and the inner name
            // spans override it.
            s = "<span style=\"color:" + UIHelper.ColorToHex(this.messageColor) + ";\">" + s + "</span>";
        }

		this.html = s;
        return this.html;
    }

    // ToGUILayout
    public void ToGUILayout(GUIStyle style, float xScale, float yScale, float spacer, bool displayTime)
    {
        // Draws the message as consecutive labels so each name can take its own colour; GUI.color
        // is reset to white on every return path.
        GUI.color = WithAlpha(this.messageColor);

        // Positions of the first placeholder occurrences in the raw message; they choose the
        // layout below.
        int pos1 = this.message.IndexOf("%1");
        int pos2 = this.message.IndexOf("%2");

        // An empty message still takes up one blank label plus a spacer, and the timestamp is not
        // drawn for it.
        if (this.message == string.Empty)
        {
            GUILayout.Label(" ", style);
            GUILayout.Space(spacer);

            GUI.color = Color.white;
            return;
        }

        if (displayTime == true)
        {
            // The timestamp gets a grey label in a fixed column 80 units wide, scaled by xScale.
            float xWidth = 80.0f * xScale;

            GUI.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            GUILayout.Label(TimeToString(), style, GUILayout.Width(xWidth));
            GUILayout.Space(10.0f * xScale);
            GUI.color = Color.white;
        }

        //-----------------------------------------------------------------
        //
        // No %1, or %2 before %1, show plain message and quit
        //
        if (pos1 < 0 || (pos2 >= 0 && pos2 < pos1))
        {
            // Used when %1 is missing or %2 comes first. Example: in "%2 hit %1", pos2 = 0 is less
            // than pos1 = 7, so the whole text is shown as one plain label in the message colour.
            GUILayout.Label(ToPlainText().Trim(), style);

            GUI.color = Color.white;
            return;
        }

        //-----------------------------------------------------------------
        //
        // %1 is at the begining
        //
        string s1stChunk = this.message.Substring(0, pos1);

        // Text before %1, trimmed; a trailing space is turned into a spacer instead. If %1 starts
        // the message, an empty label is still emitted.
        GUILayout.Label(s1stChunk.Trim(), style);

        if (s1stChunk.EndsWith(" "))
        {
            GUILayout.Space(spacer);
        }

        if (this.objectColor1 != NullColor())
        {
            GUI.color = WithAlpha(this.objectColor1);
        }

        // The name is drawn in its own colour when it has one, then the colour returns to the
        // message colour for the rest.
        GUILayout.Label(this.objectName1, style);
        GUI.color = WithAlpha(this.messageColor);

        // Skips the two characters of %1; if %1 ends the message, nothing more is drawn.
        pos1 = pos1 + 2;
        if (pos1 < this.message.Length)
        {
            if (pos2 < 0) // No %2
            {
                string s2ndChunk = this.message.Substring(pos1);

                if (s2ndChunk.StartsWith(" "))
                {
                    GUILayout.Space(spacer);
                }

                GUILayout.Label(s2ndChunk.Trim(), style);
            }
            else
            {
                // Reaching this branch means %2 lies after %1, so it is searched for again in the
                // remainder and pos2 becomes relative to s3rdChunk. Example: "A %1 hit %2 now"
                // gives s3rdChunk " hit %2 now", pos2 = 5, a middle chunk of " hit " and a tail of
                // " now".
                string s3rdChunk = this.message.Substring(pos1);

                pos2 = s3rdChunk.IndexOf("%2");
                string s2ndChunk = s3rdChunk.Substring(0, pos2);

                if (s2ndChunk.StartsWith(" "))
                {
                    GUILayout.Space(spacer);
                }

                GUILayout.Label(s2ndChunk.Trim(), style);

                if (s2ndChunk.EndsWith(" "))
                {
                    GUILayout.Space(spacer);
                }

                if (this.objectColor2 != NullColor())
                {
                    GUI.color = WithAlpha(this.objectColor2);
                }

                GUILayout.Label(this.objectName2, style);
                GUI.color = WithAlpha(this.messageColor);

                // pos1 now indexes into s3rdChunk; because %2 lies inside it, the tail is at most
                // empty, which happens when %2 ends the message and leaves an empty label.
                pos1 = pos2 + 2;
                if (pos1 < this.message.Length)
                {
                    string s4thChunk = s3rdChunk.Substring(pos1);

                    if (s4thChunk.StartsWith(" "))
                    {
                        GUILayout.Space(spacer);
                    }

                    GUILayout.Label(s4thChunk.Trim(), style);
                }
            }
        }

        // Restores white so GUI drawn afterwards is not tinted.
        GUI.color = Color.white;
    }
}
