using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CustomPlugins;
using UnityEngine;

namespace WorseAgentCore
{
	/// <summary>
	/// WorseAgent的消息管理：按顺序（或立即）把消息POST到服务器，在主线程的Update中交回服务器的返回
	/// </summary>
	internal class Manager
	{
		static Manager sInstance;
		static bool sIsDebug;
		static deRetMethod<bool> sDetectNetwork;

		static readonly HttpClient sClient = new HttpClient(new HttpClientHandler
		{
			AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
		}) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		int mTimeout;				// 请求超时 - 秒
		int mCompressLevel;			// 0 不压缩，1~9 gzip
		string mTargetServer;
		string mUserLongId = "";
		int mTimestamp;

		int mSeq;
		readonly List<WWWObject> mWaiting = new List<WWWObject>();		// 等待发送的消息（按加入的顺序）
		readonly List<Request> mSending = new List<Request>();			// 已发送、返回还未交出的消息

		class Request
		{
			public WWWObject message;
			public string api;
			public int seq;
			public Task<Hashtable> task;
			public bool flushed;			// SendAll已等到返回，不再阻挡下一个顺序消息
		}

		void Update()
		{
			for (int i = 0; i < mSending.Count;)
			{
				Request r = mSending[i];
				if (!r.task.IsCompleted)
				{
					i++;
					continue;
				}
				mSending.RemoveAt(i);
				Hashtable answer = Result(r);
				if (sIsDebug)
					Debug.Log("WWW < " + r.api + " " + Json.Encode(answer));
				r.message.OnResponse(answer);
			}
			Dispatch();
		}

		// 立即发出所有等待的消息并等待全部返回（顺序消息仍逐个发送），返回在下一次Update中交出
		void SendAll()
		{
			while (true)
			{
				Dispatch();
				Request last = mSending.Find(r => r.seq > 0 && !r.flushed);
				if (last == null || !Wait(last))
					break;
				last.flushed = true;
			}
			foreach (Request r in mSending.ToArray())
				Wait(r);
		}

		void PushMessage(WWWObject o)
		{
			mWaiting.Add(o);
		}

		void SendMessage(WWWObject o)
		{
			Start(o, 0);
		}

		void ClearAll(bool withSending)
		{
			mWaiting.Clear();
			if (withSending)
				mSending.Clear();
		}

		void ResetSeq()
		{
			mSeq = 0;
		}

		// 非顺序消息立即发出；顺序消息在前一个的返回交出后才发出下一个
		void Dispatch()
		{
			bool busy = mSending.Exists(r => r.seq > 0 && !r.flushed);
			for (int i = 0; i < mWaiting.Count;)
			{
				WWWObject o = mWaiting[i];
				if (!o.IsSequenced)
					Start(o, 0);
				else if (!busy)
				{
					Start(o, ++mSeq);
					busy = true;
				}
				else
				{
					i++;
					continue;
				}
				mWaiting.RemoveAt(i);
			}
		}

		void Start(WWWObject o, int seq)
		{
			Hashtable data = new Hashtable(o.SendData);
			data["_uid"] = mUserLongId ?? "";
			data["_ts"] = mTimestamp;
			data["_seq"] = seq;
			Request r = new Request { message = o, api = Convert.ToString(data["api_name"]), seq = seq };
			try
			{
				if (sDetectNetwork != null && !sDetectNetwork())
					throw new HttpRequestException("The network is not reachable");
				string json = Json.Encode(data);
				if (sIsDebug)
					Debug.Log("WWW > " + mTargetServer + " " + json);
				r.task = Post(mTargetServer, Encoding.UTF8.GetBytes(json), mCompressLevel, mTimeout > 0 ? mTimeout : 100);
			}
			catch (Exception ex)
			{
				r.task = Task.FromException<Hashtable>(ex);
			}
			mSending.Add(r);
		}

		static async Task<Hashtable> Post(string url, byte[] body, int level, int timeout)
		{
			using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
			{
				try
				{
					ByteArrayContent content = new ByteArrayContent(level > 0 ? Compress(body, level) : body);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
					if (level > 0)
						content.Headers.ContentEncoding.Add("gzip");
					using (HttpResponseMessage res = await sClient.PostAsync(url, content, cts.Token).ConfigureAwait(false))
					{
						if (!res.IsSuccessStatusCode)
							throw new HttpRequestException("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase);
						string text = await res.Content.ReadAsStringAsync(cts.Token).ConfigureAwait(false);
						Hashtable answer = Json.Decode(text) as Hashtable;
						if (answer == null)
							throw new InvalidDataException("The answer is not a JSON object: " + text);
						return answer;
					}
				}
				catch (OperationCanceledException) when (cts.IsCancellationRequested)
				{
					throw new TimeoutException("No answer in " + timeout + " s");
				}
			}
		}

		static byte[] Compress(byte[] data, int level)
		{
			CompressionLevel cl = level >= 7 ? CompressionLevel.SmallestSize : level >= 4 ? CompressionLevel.Optimal : CompressionLevel.Fastest;
			using (MemoryStream ms = new MemoryStream())
			{
				using (GZipStream gz = new GZipStream(ms, cl))
					gz.Write(data, 0, data.Length);
				return ms.ToArray();
			}
		}

		static bool Wait(Request r)
		{
			((IAsyncResult)r.task).AsyncWaitHandle.WaitOne();
			return r.task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
		}

		// 超时与连接错误交给WorseAgent.ResetWithException（按消息的开头区分）
		static Hashtable Result(Request r)
		{
			if (r.task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
				return r.task.Result;
			Exception ex = r.task.Exception == null ? new TaskCanceledException() : r.task.Exception.GetBaseException();
			if (ex is TimeoutException)
				throw new TimeoutException("Timeout: " + r.api + ": " + ex.Message, ex);
			throw new Exception("Error: " + r.api + ": " + ex.Message, ex);
		}
	}
}
