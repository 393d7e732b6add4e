/*
 * Shows one room in the raid room list. SetData fills in the name, level, comment, card frame,
 * top-rarity effect and member count, starts a download of the card icon, and keeps the room info
 * and two press callbacks. The press handlers pass that stored info to the matching callback, so
 * SetData must run first. Two private helpers turn an expiry time or a level into display text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// レイドの部屋リストの詳細情報。
/// </summary>
public class RaidRoomListItem : ScrollListItem
{
	[SerializeField] private SysFontText nameText;
	[SerializeField] private SysFontText levelText;
	[SerializeField] private GameObject charaObject;
	[SerializeField] private exSprite frameSprite;
	[SerializeField] private SysFontText commentText;
	[SerializeField] private exSpriteFont entryLabelText;
	[SerializeField] private exSpriteFont cardInfoText;
	[SerializeField] private exSprite ssCardEffect;
	
	public delegate void OnCardPressedDelegate(RaidRoomListData.RoomListInfo roomListInfo);
	public delegate void OnPressedDelegate(RaidRoomListData.RoomListInfo roomListInfo);

	private OnPressedDelegate _del;
	private OnCardPressedDelegate _cardDel;
	private RaidRoomListData.RoomListInfo _roomListInfo;

	/// <summary>
	/// セットするデータ。
	/// </summary>
	/// <param name="roomListInfo">セットするデータ。</param>
	/// <param name="del">プレイヤーの情報ボタンを押した時のデリゲート。</param>
	/// <param name="cardDel">カード情報ボタンを押した時のデリゲート。</param>
	public void SetData(RaidRoomListData.RoomListInfo roomListInfo, OnPressedDelegate del, OnCardPressedDelegate cardDel)
	{
		_roomListInfo = roomListInfo;
		_del = del;
		_cardDel = cardDel;
		nameText.Text = roomListInfo.name;
		levelText.Text = "Lv." + roomListInfo.level.ToString();
		commentText.Text = roomListInfo.apealComment;
		// The frame sprite is chosen by name from the card's attribute and rarity and looked up in
		// the sprite's own atlas.
		String frameName = Utils.GetFrameName(roomListInfo.cardData.attr, roomListInfo.cardData.rarity);
		frameSprite.SetSprite(frameSprite.atlas, frameSprite.atlas.GetIndexByName(frameName), false);
		// Rarity 9 or above shows the extra card effect; lower rarities hide it, which matters
		// when an item is reused for another room.
		if (roomListInfo.cardData.rarity >= 9) {
			ssCardEffect.gameObject.SetActive(true);
		} else {
			ssCardEffect.gameObject.SetActive(false);
		}
		// The participant label is followed by the count, for example 3 members of 4 gives "3/4".
		entryLabelText.text = GameString.GetString("RAID_ROOM_PARTICIPANT") + roomListInfo.roomMemberNum + "/" + roomListInfo.roomMemberMax;
		var urlAry = new List<String>();
		urlAry.Add(Utils.GetCardIconPath(roomListInfo.cardData.smallImg));
		// Only one path is requested, so LoadCardImgCompleted uses the first texture returned.
		NetworkRequestManager.GetInstance().requestImagesByPath(urlAry.ToArray(),new NetworkRequestManager.RecievedAllTextures(LoadCardImgCompleted),0);
	}
	
	private void LoadCardImgCompleted(int result,Texture2D[] tex)
	{
		// An empty texture array leaves the current icon in place.
		if (tex.Length > 0)
		{
			charaObject.renderer.material.mainTexture = tex[0];
		}
	}
	

	/// <summary>
	/// プレイヤー情報ボタンを押した時の処理。
	/// </summary>
	public void OnPressed()
	{
		// The callbacks are null until SetData has run.
		_del(_roomListInfo);
	}

	/// <summary>
	/// カード情報ボタンを押した時の処理。
	/// </summary>
	public void OnCardPressed()
	{
		_cardDel(_roomListInfo);
	}

	/// <summary>
	/// 部屋の情報を返す。
	/// </summary>
	/// <returns></returns>
	public RaidRoomListData.RoomListInfo GetRoomListInfo()
	{
		return _roomListInfo;
	}
	
	/// <summary>
	/// 期限までの残り時間のテキスト
	/// </summary>
	/// <param name="expireTime"></param>
	/// <returns></returns>
	private string GetExpireTimeText(int expireTime)
	{
		int currentTime = EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime();
		int delta_time = expireTime - currentTime;
		// The seconds left are turned into a TimeSpan and shown in one unit. For example, 90000 s
		// is 1 day and 1 hour, so the day branch shows round(1.04) = 1. 5400 s has Hours = 1, so
		// the hour branch shows round(1.5) = 2. 2700 s shows 45 minutes. A past expiry makes every
		// part negative, so it falls to the minute format with a negative count.
		TimeSpan diffTime = new TimeSpan(0, 0, delta_time);

		string dayFormat = GameString.GetString("HELPER_FORMAT_DAY");
		string hourFormat = GameString.GetString("HELPER_FORMAT_HOUR");
		string minFormat = GameString.GetString("HELPER_FORMAT_MINUTE");

		string timeText = "";
		if(diffTime.Days >= 1)
		{
			timeText = string.Format(dayFormat, (int)Math.Round(diffTime.TotalDays));
		}
		else if (diffTime.Hours >= 1)
		{
			timeText = string.Format(hourFormat, (int)Math.Round(diffTime.TotalHours));
		}
		else
		{
			timeText = string.Format(minFormat, (int)Math.Round(diffTime.TotalMinutes));
		}

		return timeText;
	}

	/// <summary>
	/// レベルのテキスト
	/// </summary>
	/// <param name="currentLv">現在のレベル</param>
	/// <param name="maxLv">最大のレベル</param>
	/// <returns></returns>
	private string GetLevelText(int currentLv, int maxLv)
	{
		// A level at or above the maximum shows the max-level text instead of a number.
		if(currentLv >= maxLv)
		{
			return GameString.GetString("CARD_PARAM_MAXLV");
		}
		else
		{
			return GameString.GetString("CARD_LV") + currentLv;
		}
	}
}
