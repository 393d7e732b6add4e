using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the network actions: posts the prepared fields with the session cookie, waits for the reply and hands its JSON to doAction.
/// </summary>
public abstract class AbstractNetworkAction
{
	// Hosts
	public static string SERVER_LIST_HOST = "http://127.0.0.1:8080";
	public static string HOST = string.Empty;
	public static string IMGHOST = string.Empty;
	public static string[] HostURL = new string[1];
	public static string[] ImageHostURL = new string[1];

	// Keys of requests and replies
	public const string RESULTDATA = "result";
	public const string SECONDARY_RESULTDATA = "result2";
	public const string USERID = "userId";
	public const string GUESTUSERTOKEN = "token";
	public const string NETWORKHASH = "nHash";
	public const string DEFAULTNHASH = "db16c89f75ed9bff018b3b4a0b2fb5d1";
	public const string SERVER_VERSION = "serverVersion";
	public const string POSTDATA_ENCRIPTDATA = "data";
	private const string SESSIONCOOKIE = "quiztoken";
	private const string HORSELAMP_FIELD = "horselamp";
	private const string HORSELAMPCONT_FIELD = "horselampcont";

	public const int RESULT_DATAERROR = (int)Game.Error.Code.RESULT_DATAERROR;
	public const int RESULT_SERVERERROR = (int)Game.Error.Code.RESULT_SERVERERROR;
	public const float TIMEOUT_INTERVAL = 30.0f;

	// Session
	public static int userId;
	public static int mId;
	public static string WeiboId = string.Empty;
	public static string DeviceIdForWeibo = string.Empty;

	// Scrolling news ("horse lamp") taken from the replies
	public static string HORSELAMP = string.Empty;
	public static bool HORSENEW;
	public static int HORSELAMPCONT;

	// Money tree state read by the money tree actions
	protected static int[] m_MoneyTreeButtonStatus = new int[4];
	protected static string m_MoneyTreeDescription = string.Empty;
	protected static string m_MoneyTreeResultDescription = string.Empty;

	public static int[] MONEYTREEBUTTONSTATUS { get { return m_MoneyTreeButtonStatus; } }
	public static string MONEYTREEDESCRIPTION { get { return m_MoneyTreeDescription; } }
	public static string MONEYTREERESULTDESCRIPRION { get { return m_MoneyTreeResultDescription; } }

	/// <summary>
	/// Host part of HOST, the domain of the session cookie.
	/// </summary>
	public static string DOMAIN
	{
		get {
			Uri uri;
			return Uri.TryCreate(HOST, UriKind.Absolute, out uri) ? uri.Host : string.Empty;
		}
	}

	// The connections that are open now, for NetworkRequestManager.isConnecting.
	private static List<WWW> openedConnections = new List<WWW>();

	protected string url;
	protected string sKy;
	protected string sIV = "7c1e94a2f05d38b6e2a9c4d71b08f53e";
	protected string encryptedPostData;
	protected JSONObject postingJson;
	private WWWForm postForm;
	protected WWW wwwData;
	// 0 waiting, 1 timed out, 2 done
	protected int bDone;

	protected abstract void doAction(string rawDecryptedData);

	public void preparePostData(ArrayList postDataList)
	{
		List<PostData> list = new List<PostData>();
		foreach (object postData in postDataList) {
			list.Add((PostData)postData);
		}
		preparePostData(list);
	}

	/// <summary>
	/// Keeps the fields both as postingJson and as the form that openConnection posts.
	/// </summary>
	public void preparePostData(List<PostData> postDataList)
	{
		postingJson = new JSONObject(JSONObject.Type.OBJECT);
		postForm = new WWWForm();
		foreach (PostData postData in postDataList) {
			object value = postData.value;
			if (value is bool) {
				postingJson.AddField(postData.key, (bool)value);
			} else if (value is int) {
				postingJson.AddField(postData.key, (int)value);
			} else if (value is long) {
				postingJson.AddField(postData.key, (long)value);
			} else if (value is float || value is double) {
				postingJson.AddField(postData.key, Convert.ToSingle(value));
			} else {
				postingJson.AddField(postData.key, (value == null) ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			}
			postForm.AddField(postData.key, formValue(value));
		}
	}

	private static string formValue(object value)
	{
		if (value == null) {
			return string.Empty;
		}
		if (value is bool) {
			return (bool)value ? "true" : "false";
		}
		return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Posts the prepared form, or the encrypted body as its one field, with the session cookie.
	/// </summary>
	protected virtual void openConnection()
	{
		WWWForm form = postForm;
		if (!string.IsNullOrEmpty(encryptedPostData)) {
			form = new WWWForm();
			form.AddField(POSTDATA_ENCRIPTDATA, encryptedPostData);
		}
		Hashtable headers = new Hashtable();
		if (form != null) {
			foreach (DictionaryEntry header in form.headers) {
				headers[header.Key] = header.Value;
			}
		}
		headers["Cookie"] = SESSIONCOOKIE + "=" + PlayerPrefs.GetString(GUESTUSERTOKEN, string.Empty);

		bDone = 0;
		wwwData = new WWW(url, (form != null) ? form.data : new byte[0], headers);
		lock (openedConnections) {
			openedConnections.Add(wwwData);
		}
	}

	/// <summary>
	/// Waits for the reply up to TIMEOUT_INTERVAL seconds, then passes its text to doAction and the WWW to completed.
	/// A failure is thrown, so that the task running this holds it as its Error.
	/// </summary>
	public virtual IEnumerator WaitForNetworkConnection(Action<WWW> completed)
	{
		if (wwwData == null) {
			throw new NullReferenceException("No connection opened: " + url);
		}
		// Real time: the network does not wait for the game's frames.
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (!wwwData.isDone) {
			if (clock.Elapsed.TotalSeconds >= TIMEOUT_INTERVAL) {
				bDone = 1;
				disposeWWW();
				throw new TimeoutException("Timed out: " + url);
			}
			yield return null;
		}
		bDone = 2;
		if (!string.IsNullOrEmpty(wwwData.error)) {
			string error = wwwData.error;
			disposeWWW();
			Debug.LogError("Network error: " + error + " " + url);
			if (error.StartsWith("503")) {
				throw new MaintenanceException(error);
			}
			throw new Exception(error);
		}
		doAction(wwwData.text);
		completed(wwwData);
		disposeWWW();
	}

	/// <summary>
	/// Watches the open connection from another coroutine: after timeout seconds without a reply it marks
	/// the action timed out (bDone 1), closes the connection and reports it to completed with no WWW.
	/// </summary>
	protected IEnumerator WaitForDoneProcessEx(float timeout, Action<WWW> completed)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		while (wwwData != null && !wwwData.isDone && bDone == 0) {
			if (clock.Elapsed.TotalSeconds >= timeout) {
				bDone = 1;
				Debug.LogWarning("Timed out: " + url);
				disposeWWW();
				completed(null);
				yield break;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Reads the reply text as a JSON object. The news text a reply may carry is kept for HorseLamp.
	/// </summary>
	protected JSONObject decrypt2JSON(string rawDecryptedData)
	{
		JSONObject jsonObject = new JSONObject(rawDecryptedData);
		if (jsonObject.type != JSONObject.Type.OBJECT) {
			throw new DecryptException("The reply is not a JSON object: " + url);
		}
		if (jsonObject.HasField(HORSELAMP_FIELD) && jsonObject.GetField(HORSELAMP_FIELD).str != null) {
			string horseLamp = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(HORSELAMP_FIELD).str);
			if (horseLamp != HORSELAMP) {
				HORSELAMP = horseLamp;
				HORSENEW = (horseLamp != string.Empty);
			}
		}
		if (jsonObject.HasField(HORSELAMPCONT_FIELD)) {
			HORSELAMPCONT = (int)jsonObject.GetField(HORSELAMPCONT_FIELD).n;
		}
		return jsonObject;
	}

	protected void disposeWWW()
	{
		if (wwwData == null) {
			return;
		}
		lock (openedConnections) {
			openedConnections.Remove(wwwData);
		}
		wwwData.Dispose();
		wwwData = null;
	}

	/// <summary>
	/// True while a connection opened here has not been answered.
	/// </summary>
	internal static bool IsConnecting()
	{
		lock (openedConnections) {
			openedConnections.RemoveAll(www => www.isDone);
			return openedConnections.Count > 0;
		}
	}

	public static string urlEncode(string text)
	{
		return System.Net.WebUtility.UrlEncode(text);
	}

	public static string urlDecode(string text)
	{
		return System.Net.WebUtility.UrlDecode(text);
	}
}
