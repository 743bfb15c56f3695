// Stands in for Unity's WWW: a real HTTP GET through HttpClient on a background task, through the
// proxy named by http_proxy / HTTP_PROXY (read when the WWW is made; no_proxy honoured).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
		volatile bool done;
		string failure;
		byte[] data = new byte[0];

		public string url { get; }
		public bool isDone => done;
		public string error => done ? failure : null;
		public byte[] bytes => done ? data : new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.name = url;
				t.LoadImage(bytes);
				return t;
			}
		}

		public WWW(string url)
		{
			this.url = url;
			HttpClient client = ClientFor(url);
			Task.Run(async () =>
			{
				try
				{
					using HttpResponseMessage answer = await client.GetAsync(url);
					data = await answer.Content.ReadAsByteArrayAsync();
					if (!answer.IsSuccessStatusCode) failure = (int)answer.StatusCode + " " + answer.ReasonPhrase;
				}
				catch (Exception e)
				{
					failure = e.GetBaseException().Message;
				}
				done = true;
			});
		}

		static HttpClient ClientFor(string url)
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
			string noProxy = Environment.GetEnvironmentVariable("no_proxy") ?? Environment.GetEnvironmentVariable("NO_PROXY") ?? "";
			string host = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.Host : "";
			foreach (string entry in noProxy.Split(','))
			{
				string e = entry.Trim().TrimStart('*');
				if (entry.Trim() == "*") proxy = "";
				else if (e.Length > 0 && (host == e.TrimStart('.') || host.EndsWith(e.StartsWith(".") ? e : "." + e))) proxy = "";
			}
			lock (clients)
			{
				if (!clients.TryGetValue(proxy, out HttpClient client))
				{
					var handler = new HttpClientHandler { UseProxy = proxy != "" };
					if (proxy != "") handler.Proxy = new WebProxy(proxy.Contains("://") ? proxy : "http://" + proxy);
					clients[proxy] = client = new HttpClient(handler);
				}
				return client;
			}
		}

		/// <summary>
		/// Empty body: the request keeps running, where Unity's Dispose stops the download and
		/// frees it.
		/// </summary>
		public void Dispose() { }
	}
}
