// Stand-in for UnityEngine.WWW: a real HTTP GET through .NET's HttpClient, which takes its proxy from http_proxy
// (read once, at the first request of the process). `yield return www` waits until it is done.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	public class WWW : CustomYieldInstruction, IDisposable {
		static HttpClient client;
		volatile bool done;
		string m_text = "", m_error;
		byte[] m_bytes = new byte[0];

		public WWW(string url) {
			if (client == null)
				client = new HttpClient();
			Task.Run(() => Fetch(url));
		}

		async Task Fetch(string url) {
			try {
				using (HttpResponseMessage response = await client.GetAsync(url)) {
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					if (response.IsSuccessStatusCode) {
						m_bytes = body;
						m_text = Encoding.UTF8.GetString(body).TrimStart('\uFEFF');
					} else {
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				m_error = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public string text { get { return done ? m_text : ""; } }
		public byte[] bytes { get { return done ? m_bytes : new byte[0]; } }
		public string error { get { return done ? m_error : null; } }
		public override bool keepWaiting { get { return !done; } }
		public void Dispose() { }	// the response was released when the fetch ended
	}
}
