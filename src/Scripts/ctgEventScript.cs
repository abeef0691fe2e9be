/*
 * Splits a plain-text script into named events. A line starting with "[" opens a section titled by
 * its bracketed text, and the following lines up to the next "[" line become that event's script.
 * A title starting with "!" is stored without the "!" and marked as not displayed. A duplicate
 * title is reported to the scene chat, and the first event with that title is kept. Reset clears
 * the status of every event.
 */
using System.Collections.Generic;

public class ctgEventScript
{
	public string				name = string.Empty;
	private string originalScript = string.Empty;
	private ctgChat chat;
	
	public Dictionary<string,ctgEvent> eventList;
	
	//#####################################################
	public ctgEventScript(string name, string s)
	{
		this.name 		= name;
		originalScript 	= s;
		// The scene chat is fetched once here and is used only to report errors for duplicate
		// titles.
		chat			= ctgChat.GetSceneChat();
		FindEvents(s);
	}
	
	//####################################################
	public void Reset()
	{
		foreach(ctgEvent e in eventList.Values)
		{
			e.Reset();
		}
	}
	
	//#####################################################
	private void FindEvents(string s)
	{
		eventList	= new Dictionary<string, ctgEvent>();
		
		var array	= s.Split('\n');
		
		for( int i=0; i<array.Length; i++)
		{	
			string line	= array[i].Replace("\r", string.Empty);
			
			// Find the event
			if (!line.StartsWith("["))
			{
				continue;
			}
			
			// Removes every bracket and trims the result, so "[ !Intro ]" becomes "!Intro" and is
			// then handled as a hidden event.
			string title	= line.Replace("[", string.Empty).Replace("]", string.Empty).Trim();
			
			// Parse the script for this event
			string script	= string.Empty;
			bool done		= false;
			
			while(!done)
			{
				i++;
				
				if (i == array.Length)
				{
					done = true;
					continue;
				}
				
				string nextLine	= array[i];
				
				if (nextLine.StartsWith("["))
				{
					done = true;
					// Steps back one line so the outer loop's i++ lands on this header and starts
					// the next event there.
					i--;
					continue;
				}
				
				script	 = script + nextLine.Replace("\r", string.Empty) + "\n";
			}

			
			ctgEvent e		= new ctgEvent(script);
			
			// hidden option
			if (title.StartsWith("!"))
			{
				title			= title.Substring(1);
				e.display   	= false;
			}
			
			try
			{
				// Dictionary.Add throws on a duplicate title. That exception is caught and sent to
				// chat, and the earlier event stays.
				eventList.Add(title, e);
			}
			catch (System.Exception ex)
			{
				chat.AddErrorMessage(ex.ToString());
			}
		}
	}
	
}

public class ctgEvent
{
	public string script		= string.Empty;
	public string status		= string.Empty;
	public bool   display		= true;
	
	public ctgEvent(string script)
	{
		// Surrounding whitespace is trimmed, so the blank lines between sections do not end up in
		// the stored script.
		this.script = script.Trim();
		status     = string.Empty;
		display    = true;
	}
	
	//##########################################################
	public void Reset()
	{
		status	   = string.Empty;
	}
}
