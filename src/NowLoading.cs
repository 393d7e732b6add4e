/*
 * Loading overlay that shows a random tip and swaps it for another every two seconds. Tips come
 * from tips.txt in streaming assets, loaded on Awake. On paths containing "://" the file is
 * fetched through WWW, and otherwise it is read directly. SetAlpha fades the child sprites and
 * decides whether the tip text is visible.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class NowLoading : MonoBehaviour {

	[SerializeField]
	private GameObject obj_BG;

	public List<string> tips;
	public SysFontText text;
	public GameObject black_ground;

	float delta_time;				// 変わり続ける文字を変えていく間隔

	// Animation speeds
	public float cat_speed = 1.0f;
	public float dot_speed = 1.0f;

	// Use this for initialization
	void Awake ()
	{
		StartCoroutine(LoadTips_Android());
	}

	/// <summary>
	/// Alternative loader that drops the first character of each line. If the file is missing it
	/// returns without changing the list.
	/// </summary>
	public void LoadTips()
	{
		string path = Application.streamingAssetsPath + "//tips.txt";

		FileInfo fi = new FileInfo(path);
		if(!fi.Exists)
		{
			return;
		}

		StreamReader sr = null;

		sr = File.OpenText(path);
		string line;
		while ((line = sr.ReadLine()) != null)
		{
			string item = line.Remove(0, 1);
			tips.Add(item);
		}
		sr.Close();
		sr.Dispose();

		OnRandomName();
	}

	public IEnumerator LoadTips_Android()
	{
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, "tips.txt");
		string result;
		if (path.Contains ("://"))
		{
			WWW www = new WWW (path);
			yield return www;
			result = www.text;
		}
		else 
		{
			result = System.IO.File.ReadAllText(path);
		}

		// Text before the first '&' is discarded. For example, "x&A&B" yields the tips A and B.
		string[] results = result.Split('&');

		for(int i = 1; i < results.Length; i++)
		{
			tips.Add(results[i]);
		}

		OnRandomName();

		yield break;
	}

	/// <summary>
	/// With no tips loaded, the text keeps whatever it already shows.
	/// </summary>
	private void OnRandomName()
	{
		if(tips.Count > 0)
		{
			int index = Random.Range(0, tips.Count);
			text.Text = tips[index];
		}
	}

	void Update ()
	{
		// 2秒置きに文字の変更判定をかける
		if(this.gameObject.activeSelf && Time.time > delta_time + 2.0f)
		{
			// delta_time starts at 0, so the first swap happens once Time.time passes 2 seconds.
			delta_time = Time.time; 
			OnRandomName();
		}
	}

	// Use this for initialization
	void Start () {

	}

	/// <summary>
	/// A positive alpha activates the children. The tip text only takes that alpha when
	/// black_ground is active and fully opaque outside the title and NONE scenes. When black_ground
	/// is missing, inactive, or the scene is title or NONE, the text is made fully transparent.
	/// </summary>
	public void SetAlpha(float alpha, bool isActiveBG = false)
	{
		Utils.DeactivateChildren(this.gameObject, alpha > 0);
		Utils.DeactivateChildren(this.obj_BG, isActiveBG);
		exSprite[] sprites = GetComponentsInChildren<exSprite>();
		foreach(exSprite elem in sprites){
			elem.color = new Color(1f, 1f, 1f, alpha);
			elem.Commit();

			if(black_ground != null && black_ground.activeSelf
			   && EL_Singleton<GameManager>.GetInstance().GetCurrentScene() != GameManager.SceneState.TITLE_MAIN
			   && EL_Singleton<GameManager>.GetInstance().GetCurrentScene() != GameManager.SceneState.NONE){
				if(black_ground.GetComponent<exSprite>().color.a == 1.0f){
					text.FontColor = new Color(1f, 1f, 1f, alpha);
				}
			}
			else{
				text.FontColor = new Color(0f, 0f, 0f, 0f);
			}
		}

	}
}
