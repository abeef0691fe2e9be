// Stand-in for Unity's WWW and WWWForm (UnityEngine): real HTTP through HttpClient, with a short timeout so a run without network takes the error path quickly.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	public class WWW {
		static readonly TimeSpan timeout = TimeSpan.FromSeconds(4);
		static readonly HttpClient client = new HttpClient { Timeout = timeout };
		readonly Task task;
		byte[] m_bytes = new byte[0];
		string m_error;
		bool timedOut;
		public readonly string url;

		public WWW (string url) : this(url, (byte[])null) {}
		public WWW (string url, WWWForm form) : this(url, form.data) {}
		public WWW (string url, byte[] postData) {
			this.url = url;
			task = Task.Run(() => Fetch(postData));
		}

		async Task Fetch (byte[] postData) {
			try {
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) {
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage response = await client.SendAsync(request)) {
					m_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				m_error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
		}

		// a coroutine that yields this waits here (real time, a few seconds at most)
		internal void WaitDone () {
			if (!task.Wait(timeout + TimeSpan.FromSeconds(1))) timedOut = true;
		}

		/// <summary>
		/// Once WaitDone has given up, isDone is true even while the request still runs, and error
		/// reads "Request timeout"; Unity's WWW has no such cut-off and is done only when its
		/// request ends.
		/// </summary>
		public bool isDone { get { return timedOut || task.IsCompleted; } }
		public string error { get { return timedOut && !task.IsCompleted ? "Request timeout" : isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone && m_error == null ? m_bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public void LoadImageIntoTexture (Texture2D tex) { tex.LoadImage(bytes); }

		internal static string EscapeURL (string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
		public static string UnEscapeURL (string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public class WWWForm {
		readonly StringBuilder body = new StringBuilder();
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
		public void AddField (string fieldName, string value) {
			if (body.Length > 0) body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}
		public void AddField (string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}
}
