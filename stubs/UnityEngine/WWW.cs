// Stand-in for the Unity engine (UnityEngine), written for this project: WWW makes a real HTTP GET
// with HttpClient, which honours the http_proxy setting.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<string> request;

		public WWW(string url) { request = Get(url); }

		static async Task<string> Get(string url)
		{
			using (HttpResponseMessage response = await client.GetAsync(url)) {
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsStringAsync();
			}
		}

		public bool isDone => request.IsCompleted;
		public string error => request.IsFaulted ? request.Exception.InnerException.Message : null;
		public string text => request.IsCompletedSuccessfully ? request.Result : "";

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		internal void Wait() { ((IAsyncResult)request).AsyncWaitHandle.WaitOne(); }
	}
}
