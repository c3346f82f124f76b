// Stand-in for the Unity engine: WWW, an HTTP request (GET, or POST with data) started when it is made (through HttpClient, in the background). A coroutine can yield it to wait until it is done.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient s_httpClient = new HttpClient();

		private readonly CancellationTokenSource m_cancellation = new CancellationTokenSource();
		private byte[] m_arrBytes = new byte[0];
		private string m_strError;
		private volatile bool m_bDone;

		public WWW(string url)
		{
			Task.Run(() => Download(url, null));
		}

		// A POST of the bytes, as a form (application/x-www-form-urlencoded).
		public WWW(string url, byte[] postData)
		{
			Task.Run(() => Download(url, postData));
		}

		private async Task Download(string url, byte[] postData)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				using (request)
				using (HttpResponseMessage response = await s_httpClient.SendAsync(request, m_cancellation.Token))
				{
					m_arrBytes = await response.Content.ReadAsByteArrayAsync(m_cancellation.Token);
					if (!response.IsSuccessStatusCode)
					{
						m_strError = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_strError = e is OperationCanceledException && m_cancellation.IsCancellationRequested ? "Aborted" : e.Message;
			}
			m_bDone = true;
		}

		public bool isDone
		{
			get { return m_bDone; }
		}

		// Null while running and after a success; otherwise what went wrong.
		public string error
		{
			get { return m_bDone ? m_strError : null; }
		}

		// The body received, as UTF-8 ("" until done).
		public string text
		{
			get { return m_bDone ? Encoding.UTF8.GetString(m_arrBytes) : ""; }
		}

		// Stops the request if it is still running.
		public void Dispose()
		{
			if (!m_bDone)
			{
				m_cancellation.Cancel();
			}
		}
	}
}
