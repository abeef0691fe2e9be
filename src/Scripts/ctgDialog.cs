/*
 * Holds a dialog's title, body text and ten answer/action string pairs, filled either from a JSON
 * string or from an already parsed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgDialog
{
	public string title = string.Empty;
	public string text	= string.Empty;
	
	public string[] answerList;
	public string[] actionList;
	
	public ctgDialog()
	{
		title = string.Empty;
		text = string.Empty;
		
		// Fixed at ten slots. Parse overwrites every slot on each call, so answers from an earlier
		// parse never remain.
		answerList = new string[10];
		actionList = new string[10];
		
		for (int i =0; i < 10; i++)
		{
			answerList[i] = string.Empty;
			actionList[i] = string.Empty;
		}
	}
	
	//###################################################
	public void Parse(string s)
	{
		Dictionary<string, object> dict = 
			ctgGlobalVariables.GetDictionaryFromJson(s);
		
		Parse(dict);
	}
	
	//###################################################
	public void Parse(Dictionary<string, object> currentCommand)
	{
		// Parse the message
		title		= ctgGameType.GetString(currentCommand, "title").Trim();
		text		= ctgGameType.GetString(currentCommand, "text").Trim();

		for (int k = 0; k < 10; k++)
		{
			// Keys are built from the slot index. For example, k = 3 reads "answer3" and
			// "action3".
			string sanswer = "answer" +k.ToString();
			string ans = ctgGameType.GetString(currentCommand, sanswer).Trim();
			string saction = "action" +k.ToString();
			string action = ctgGameType.GetString(currentCommand, saction).Trim();
			
			answerList[k] = ans;
			actionList[k] = action;
		}
	}
}
