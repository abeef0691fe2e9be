using System.Collections.Generic;
using System.Text;

// The log of one console: the last lines (html, each ending in <br/>), oldest first.
public class ConsoleLog {
	private const int maxLines = 50;
	private List<string> lines;

	public ConsoleLog() {
		lines = new List<string>();
	}

	public void Add(string s) {
		lines.Add(s);
		while (lines.Count > maxLines) {
			lines.RemoveAt(0);
		}
	}

	public string GetLog() {
		StringBuilder sb = new StringBuilder();
		foreach (string s in lines) {
			sb.Append(s);
		}
		return sb.ToString();
	}
}
