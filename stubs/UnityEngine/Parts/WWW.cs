// Stand-in for the Unity engine (WWW): real HTTP GET through HttpClient (honouring http_proxy) and file://, started in the background; the first look at it waits for the answer (at most the 5 s timeout), since the host's frames run in virtual time.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly Lazy<HttpClient> s_Client = new Lazy<HttpClient>(() =>
		{
			var handler = new HttpClientHandler();
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
			if (!string.IsNullOrEmpty(proxy))
			{
				if (!proxy.Contains("://")) proxy = "http://" + proxy;
				handler.Proxy = new WebProxy(proxy); handler.UseProxy = true;
			}
			return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
		});

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];

		public string url { get; private set; }
		public WWW(string url)
		{
			this.url = url;
			m_Task = Task.Run(() => Fetch(url));
		}

		async Task Fetch(string u)
		{
			try
			{
				var uri = new Uri(u);
				if (uri.IsFile) m_Bytes = File.ReadAllBytes(uri.LocalPath);
				else
				{
					using (var resp = await s_Client.Value.GetAsync(uri, m_Cancel.Token).ConfigureAwait(false))
					{
						m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if ((int)resp.StatusCode >= 400) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (TaskCanceledException) { m_Error = m_Cancel.IsCancellationRequested ? "Aborted" : "Request timeout"; }
			catch (HttpRequestException e) { m_Error = "Cannot connect to destination host: " + e.Message; }
			catch (Exception e) { m_Error = e.Message; }
			m_Done = true;
		}

		public bool isDone { get { m_Task.Wait(); return m_Done; } }
		public override bool keepWaiting { get { return !isDone; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		/// <summary>A new texture from the downloaded image bytes (blank pixels).</summary>
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
	}
}
