// Stand-in for a Philips Hue bridge on this machine's network and for the discovery service (meethue.com's nupnp)
// that lists it: a plain HTTP server on the loopback address. Discovery gives the bridge's address, a new user is
// granted at once (its link button counts as pressed), and each light's new state is kept and logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public static class HueBridge {
	static readonly object gate = new object();
	static HttpListener listener;
	static string address;

	// each light's state as it was put: "lights/1/state {...}"
	public static readonly List<string> states = new List<string>();

	// Starts the bridge once a process, on a free loopback port; gives its address (host:port).
	public static string Start () {
		lock (gate) {
			if (listener == null) {
				listener = GameService.Listen(out address);
				Task.Run(Serve);
			}
			return address;
		}
	}

	static async Task Serve () {
		while (true) {
			HttpListenerContext context = await listener.GetContextAsync();
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			string reply = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/'), body);
			if (reply == null) {
				context.Response.StatusCode = 404;
				reply = "[{\"error\":{\"type\":3,\"description\":\"resource not available\"}}]";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static string Answer (string method, string path, string body) {
		if (method == "GET" && path == "api/nupnp") {
			return "[{\"id\":\"001788fffe0000aa\",\"internalipaddress\":\"" + address + "\"}]";
		}
		if (method == "POST" && path == "api") {
			return "[{\"success\":{\"username\":\"quintetapp\"}}]";
		}
		string[] parts = path.Split('/');
		if (method == "PUT" && parts.Length == 5 && parts[0] == "api" && parts[2] == "lights" && parts[4] == "state") {
			string state = "lights/" + parts[3] + "/state " + body;
			lock (gate) {
				states.Add(state);
			}
			Console.WriteLine("[HueBridge] " + state);
			return "[{\"success\":{\"/lights/" + parts[3] + "/state\":" + body + "}}]";
		}
		return null;
	}
}
