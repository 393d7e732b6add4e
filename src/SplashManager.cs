/*
 * Asks the server for a list of splash indexes, shows each splash for two seconds, then loads the
 * Main scene. Start launches the coroutine. The coroutine waits on the request through the timeout
 * helper for up to 5 seconds. A failed request or an empty reply falls back to splash 0.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スプラッシュ制御
/// </summary>
public class SplashManager : EL_Singleton<SplashManager> 
{

	[SerializeField]
	private GameObject[] m_splashList;

	protected override void Initialize() 
	{
	}

	float time = 0.0f;
	
	void Start()
	{
		Debug.Log ("SplashManager.Start()");
		StartCoroutine( ChangeSplashWithOnline() );
	}
	
	void Update()
	{
	}

	/// <summary>
	/// 引数から指定したスプラッシュ画像に差し替える
	/// </summary>
	/// <param name="index">スプラッシュ画像index</param>
	public void SetSplashImageByIndex(int index) 
	{
		gameObject.SetActive(true);
		// Only the matching entry stays active, so an index outside the list hides every splash
		// while this object itself stays active.
		for (int count = 0; count < m_splashList.Length; count++) {
			m_splashList[count].SetActive(count == index);
		}
	}

	private void ShowSplashByIndexs(string[] indexs)
	{
		foreach (var index in indexs) {
			Debug.LogError("index:" + index);
			int splashIndex;
			if (!int.TryParse(index, out splashIndex)) {
				continue;
			}
			SetSplashImageByIndex(splashIndex);
		}
	}

	/// <summary>
	/// Gets the splash indexes from on line.
	/// </summary>
	/// <returns>The splash indexes from on line.</returns>
	private IEnumerator ChangeSplashWithOnline()
	{
		string url = AbstractNetworkAction.SERVER_LIST_HOST + "/splash.no";
		WWW www = new WWW(url);
		// The timeout only stops the waiting and does not cancel the request, so the error and
		// text checks below may run before the download has finished.
		yield return StartCoroutine(ResponceCheckForTimeOutWWW(www, 5));
		
		if (www.error == null) {
			Debug.Log(www.text);
			if( string.IsNullOrEmpty(www.text) )
			{
				SetSplashImageByIndex(0);
				yield return new WaitForSeconds(2);
			}
			else
			{
				// The reply is comma-separated splash indexes, each shown for 2 seconds in order.
				// A non-numeric or empty entry is skipped.
				string[] indexs = www.text.Split(',');
				foreach (var index in indexs) {
					Debug.Log("index:" + index);
					int splashIndex;
					if (!int.TryParse(index, out splashIndex)) {
						continue;
					}
					SetSplashImageByIndex(splashIndex);
					yield return new WaitForSeconds(2);
				}
			}
		}
		else
		{
			Debug.LogError(www.error);
			SetSplashImageByIndex(0);
			yield return new WaitForSeconds(2);
		}
		
		www.Dispose();
		www = null;
		
		// Every branch reaches this line, so Main loads only after the last splash's two seconds
		// have passed.
		Application.LoadLevel("Main");
	}

	private IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout)
	{
		float requestTime = Time.time;
		
		while (!www.isDone) 
		{
			if( Time.time - requestTime < timeout )
			{
				yield return null;
			} else {
				Debug.LogWarning("TimeOut"); //タイムアウト
				break;
			}    
		}
		yield return null;
	}
}
