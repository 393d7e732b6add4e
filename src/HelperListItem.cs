/*
 * Fills one helper-list row from a HelperData record and passes that record back through the two
 * delegates stored by SetData when the row or its card is tapped. SetData also shows the
 * mutual-follow mark, the leader card's texture, frame, SS effect and level, and the follow expiry
 * as days, hours or minutes left.
 */
using UnityEngine;

/// <summary>
/// ヘルパー一覧の項目
/// </summary>
public class HelperListItem : ScrollListItem {

	public delegate void OnPressedDelegate(HelperData helperData);
	public delegate void OnCardPressedDelegate(HelperData helperData);

	// 名前
	[SerializeField]
	private SysFontText nameText;
	// レベル
	[SerializeField]
	private SysFontText levelText;
	// キャラ画像
	[SerializeField]
	private GameObject charaObject;
	// カードの枠
	[SerializeField]
	private exSprite frameSprite;
	// コメント
	[SerializeField]
	private SysFontText commentText;
	// 相互フォローの表示
	[SerializeField]
	private GameObject mutualObject;
	// 期限
	[SerializeField]
	private exSpriteFont expireTimeText;
	// カード情報
	[SerializeField]
	private exSpriteFont cardInfoText;
	// SSカードのエフェクト
	[SerializeField]
	private exSprite ssCardEffect;

	/// <summary>
	/// Only SetData sets these; OnPressed and OnCardPressed call the delegates directly, so SetData
	/// must run first with non-null delegates.
	/// </summary>
	private OnPressedDelegate _del;
	private OnCardPressedDelegate _cardDel;
	private HelperData _helperData;

	/// <summary>
	/// 表示内容を設定する
	/// </summary>
	public void SetData(HelperData helperData, OnPressedDelegate del, OnCardPressedDelegate cardDel)
	{
		_helperData = helperData;
		_del = del;
		_cardDel = cardDel;

		nameText.Text = helperData.status.name;
		levelText.Text = "Lv." + helperData.status.level.ToString();
		commentText.Text = helperData.status.appealComment;

		// 相互フォローかどうか
		bool isMutual = helperData.status.isFollower && helperData.status.isFollowing;
		mutualObject.SetActive(isMutual);

		// リーダーカードの画像と枠
		charaObject.renderer.material.mainTexture = helperData.leaderCard.smallTexture;
		string frameName = Utils.GetFrameName(helperData.leaderCard.attr, helperData.leaderCard.rarity);
		// The frame is looked up by name in the sprite's current atlas, so the name built from
		// attribute and rarity must exist there.
		frameSprite.SetSprite(frameSprite.atlas, frameSprite.atlas.GetIndexByName(frameName), false);

		// SS以上ならエフェクトを出す
		ssCardEffect.gameObject.SetActive(helperData.leaderCard.rarity >= 9);

		// 期限
		if(helperData.expireTime >= 0){
			// A negative expireTime means there is no follow relation, so a fixed string is shown
			// instead of a countdown.
			expireTimeText.text = GetExpireTimeText(helperData.expireTime);
		}
		else {
			expireTimeText.text = GameString.GetString("HELPER_NO_FOLLOW_NO_FOLLOWER");
		}
		expireTimeText.Commit();

		cardInfoText.text = GetLevelText(helperData.leaderCard.level, helperData.leaderCard.maxLv);
		cardInfoText.Commit();
	}

	public void OnPressed()
	{
		_del(_helperData);
	}

	public void OnCardPressed()
	{
		_cardDel(_helperData);
	}

	public HelperData GetHelperData()
	{
		return _helperData;
	}

	// 残り時間を日・時間・分のいずれかで表す
	private string GetExpireTimeText(int expireTime)
	{
		int now = EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime();
		// Both times are Unix seconds. For example, 5400 s left gives Days 0 and Hours 1, so the
		// hour branch rounds 1.5 hours to 2. A time already past gives a negative span and ends in
		// the minute branch.
		System.TimeSpan remain = new System.TimeSpan(0, 0, expireTime - now);

		string formatDay = GameString.GetString("HELPER_FORMAT_DAY");
		string formatHour = GameString.GetString("HELPER_FORMAT_HOUR");
		string formatMinute = GameString.GetString("HELPER_FORMAT_MINUTE");

		if(remain.Days >= 1){
			return string.Format(formatDay, (int)System.Math.Round(remain.TotalDays));
		}
		if(remain.Hours >= 1){
			return string.Format(formatHour, (int)System.Math.Round(remain.TotalHours));
		}
		return string.Format(formatMinute, (int)System.Math.Round(remain.TotalMinutes));
	}

	// 最大レベルならMAX表示
	private string GetLevelText(int currentLv, int maxLv)
	{
		// Any level at or above the maximum shows the MAX label.
		if(currentLv >= maxLv){
			return GameString.GetString("CARD_PARAM_MAXLV");
		}
		return GameString.GetString("CARD_LV") + currentLv;
	}
}
