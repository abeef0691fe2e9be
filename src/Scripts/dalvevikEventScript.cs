using System.Collections.Generic;

public class dalvevikEventScript
{
	public string				name = string.Empty;
	private string originalScript = string.Empty;
	private dalvevikChat chat;
	
	public Dictionary<string,dalvevikEvent> eventList;
	
	//#####################################################
	public dalvevikEventScript(string name, string s)
	{
		this.name 		= name;
		originalScript 	= s;
		chat			= dalvevikChat.GetSceneChat();
		FindEvents(s);
	}
	
	//####################################################
	public void Reset()
	{
		foreach(dalvevikEvent e in eventList.Values)
		{
			e.Reset();
		}
	}
	
	//#####################################################
	private void FindEvents(string s)
	{
		eventList	= new Dictionary<string, dalvevikEvent>();
		
		var array	= s.Split('\n');
		
		for( int i=0; i<array.Length; i++)
		{	
			string line	= array[i].Replace("\r", string.Empty);
			
			// Find the event
			if (!line.StartsWith("["))
			{
				continue;
			}
			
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
					i--;
					continue;
				}
				
				script	 = script + nextLine.Replace("\r", string.Empty) + "\n";
			}

			
			dalvevikEvent e		= new dalvevikEvent(script);
			
			// hidden option
			if (title.StartsWith("!"))
			{
				title			= title.Substring(1);
				e.display   	= false;
			}
			
			try
			{
				eventList.Add(title, e);
			}
			catch (System.Exception ex)
			{
				chat.AddErrorMessage(ex.ToString());
			}
		}
	}
	
}

public class dalvevikEvent
{
	public string script		= string.Empty;
	public string status		= string.Empty;
	public bool   display		= true;
	
	public dalvevikEvent(string script)
	{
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
