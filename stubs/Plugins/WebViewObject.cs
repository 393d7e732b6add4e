// Stands in for unity-webview's WebViewObject (the in-app browser): fetches the page and logs its address and title.
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
	Action<string> callback;
	string cookieDomain, cookie;
	string url;
	Task<string> page;

	public void Init(Action<string> cb, string err, string ld, string ua) { callback = cb; }

	public void SetCookie(string domain, string name, string value)
	{
		cookieDomain = domain;
		cookie = name + "=" + value;
	}

	public void LoadURL(string url)
	{
		this.url = url;
		Debug.Log("WebView: " + url);
		string c = cookie, domain = cookieDomain;
		page = Task.Run(async () =>
		{
			HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Get, url);
			if (c != null && !string.IsNullOrEmpty(domain) && req.RequestUri.Host.EndsWith(domain.TrimStart('.'))) req.Headers.Add("Cookie", c);
			using (HttpResponseMessage res = await http.SendAsync(req)) return await res.Content.ReadAsStringAsync();
		});
	}

	// The page arrives off the frame loop; its title is logged on the next frame after it does.
	void Update()
	{
		if (page == null || !page.IsCompleted) return;
		if (page.IsFaulted) Debug.LogWarning("WebView: " + url + " failed: " + page.Exception.GetBaseException().Message);
		else
		{
			Match m = Regex.Match(page.Result, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Debug.Log("WebView: " + url + " title: " + (m.Success ? m.Groups[1].Value.Trim() : ""));
		}
		page = null;
	}

	public void SetVisibility(bool visible) { }

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void Refresh() { }
}
