// Stand-in for PUTRequest (sends a body to a URL with HTTP PUT, e.g. to a Hue bridge): a real HTTP PUT with HttpClient, started when it is made; the reply is kept.
using System;
using System.Net.Http;
using System.Threading.Tasks;

public class PUTRequest {
	static readonly HttpClient client = new HttpClient();

	public bool isDone;
	public string text;
	public string error;

	public PUTRequest (string url, string data) {
		Task.Run(async () => {
			try {
				HttpResponseMessage response = await client.PutAsync(url, new StringContent(data));
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
			isDone = true;
		});
	}
}
