// Stand-in for Unity's WWW and WWWForm: real HTTP requests through HttpClient, polled by coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();
		readonly Task<byte[]> m_Task;
		readonly string m_Url;
		string m_Error;

		public WWW(string url)
		{
			m_Url = url;
			m_Task = Send(sClient.GetAsync(url));
		}

		public WWW(string url, WWWForm form)
		{
			m_Url = url;
			m_Task = Send(sClient.PostAsync(url, new FormUrlEncodedContent(form.m_Fields)));
		}

		async Task<byte[]> Send(Task<HttpResponseMessage> request)
		{
			try
			{
				HttpResponseMessage r = await request.ConfigureAwait(false);
				byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode)
					m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
				return body;
			}
			catch (Exception ex)
			{
				m_Error = ex.Message;
				return new byte[0];
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return new WWW(url);
		}

		public string url { get { return m_Url; } }

		public bool isDone { get { return m_Task.IsCompleted; } }

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Task.Result : new byte[0]; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}

		public AssetBundle assetBundle
		{
			get { return isDone && m_Error == null ? new AssetBundle(bytes) : null; }
		}

		public void Dispose()
		{
		}
	}
}
