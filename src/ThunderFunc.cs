/*
 * Makes random lightning flashes in the background while a QuestManager exists. After a countdown,
 * it sets GameManager.addBGColor to white and tweens 0 to 1 with iTween, and ThrowColor fades the
 * color back toward defaultAddBGColor. ThunderEnd restores the default and rearms the timer.
 * Flashes longer than 0.6 s also schedule a thunder sound.
 */
using UnityEngine;
using System.Collections;

public class ThunderFunc : MonoBehaviour
{
	bool isThunder = false;
	bool isPlaySEWait = false;
	float spaceTime;
	Color backColor = Color.black;

	// Use this for initialization
	void Start()
	{
		// The int overload gives whole seconds 2 to 14, while ThunderEnd rearms with a float in
		// the range 2 to 15.
		spaceTime = UnityEngine.Random.Range(2, 15);
	}

	// Update is called once per frame
	void Update()
	{
		if(QuestManager.GetInstance() == null)
		{
			return;
		}

		if(isThunder == false && isPlaySEWait == false)
		{
			//NOTE:稲妻してなく、待機時間が0になったらタイマー初期値、フラグをセットして次の処理へ
			if(spaceTime <= 0)
			{
				// A new flash starts only when no flash is running and no sound is pending.
				float time = UnityEngine.Random.Range(0.3f, 0.8f);

				//NOTE:稲妻開始カラー保存
				backColor = GameManager.GetInstance().addBGColor;
				GameManager.GetInstance().addBGColor = new Color(1, 1, 1);
				iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", time,
					"easetype", iTween.EaseType.easeOutBack, "onupdate", "ThrowColor", "oncomplete", "ThunderEnd"));

				spaceTime = 0;
				isThunder = true;
				// Longer flashes delay the sound less: time 0.7 gives (1 - 0.7) * 3 = 0.9 s, and
				// 0.6 or less plays no sound.
				if(time > 0.6f)
				{
					StartCoroutine("PlaySE", (1 - time) * 3);
					isPlaySEWait = true;
				}
			}
			else
				spaceTime -= Time.deltaTime;
		}
	}

	void ThrowColor(float value_)
	{
		if(QuestManager.GetInstance() == null)
		{
			return;
		}

		// easeOutBack can overshoot past 1, but Color.Lerp clamps it, so the color holds at the
		// default.
		GameManager.GetInstance().addBGColor = Color.Lerp(Color.white, GameManager.GetInstance().defaultAddBGColor, value_);
	}

	void ThunderEnd()
	{
		isThunder = false;
		spaceTime = UnityEngine.Random.Range(2f, 15f);
		GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor;
	}

	IEnumerator PlaySE(float time)
	{
		yield return new WaitForSeconds(time);

		SoundManager.GetInstance().PitchChangePlay(SoundManager.SE.BG_Thunder);
		isPlaySEWait = false;
	}
}
