/*
 * Fills one raid room member row from RoomMemberData: name, level, comment, a card frame chosen by
 * attribute and rarity, an SS effect, and the card icon, which is requested asynchronously and
 * applied when it arrives. It keeps the member data and a position index for callers, and shows or
 * hides the leader label and frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaidMemberListItem : MonoBehaviour
{
	[SerializeField]
	SysFontText nameText;
	[SerializeField]
	SysFontText levelText;
	[SerializeField]
	GameObject charaObject;
	[SerializeField]
	exSprite frameSprite;
	[SerializeField]
	SysFontText commentText;
	[SerializeField]
	exSpriteFont cardInfoText;
	[SerializeField]
	exSprite ssCardEffect;

	[SerializeField]
	GameObject leaderLabel;
	[SerializeField]
	GameObject leaderFrame;

	private OnPressedDelegate _del;
	private OnCardPressedDelegate _cardDel;
	private RaidRoomInfoData.RoomMemberData _memberData;
	private int m_posIndex;
	
	public delegate void OnPressedDelegate(RaidRoomInfoData.RoomMemberData helperData);

	public delegate void OnCardPressedDelegate(RaidRoomInfoData.RoomMemberData helperData);

	public void SetData(RaidRoomInfoData.RoomMemberData memberData, bool isLeader, int posIndex, OnPressedDelegate del, OnCardPressedDelegate cardDel)
	{
		_memberData = memberData;
		_del = del;
		_cardDel = cardDel;
		m_posIndex = posIndex;

		nameText.Text = memberData.name;
		levelText.Text = "Lv." + memberData.level.ToString();
		commentText.Text = memberData.apealComment;

		string frameName = Utils.GetFrameName(memberData.cardData.attr, memberData.cardData.rarity);
		frameSprite.SetSprite(frameSprite.atlas, frameSprite.atlas.GetIndexByName(frameName), false);

		// Rarities at or above SS turn the effect on; lower ones turn it off, so a reused row is
		// reset either way.
		if (memberData.cardData.rarity >= (int)Const.CardTypeCardRarity.SS)
		{
			ssCardEffect.gameObject.SetActive(true);
		}
		else
		{
			ssCardEffect.gameObject.SetActive(false);
		}

		List<string> urlList = new List<string>();
		
		urlList.Add(Utils.GetCardIconPath(memberData.cardData.smallImg));
		// Only one path is requested, so LoadCardImgCompleted uses the first texture returned.
		NetworkRequestManager.GetInstance().requestImagesByPath(urlList.ToArray(), LoadCardImgCompleted, 0);

		// For a leader, the label and frame keep whatever state they already have;
		// UpdateLeaderLabel sets both explicitly.
		if (!isLeader)
		{
			leaderLabel.SetActive(false);
			leaderFrame.SetActive(false);
		}
	}

	void LoadCardImgCompleted(int result, Texture2D[] tex)
	{
		if (tex.Length > 0)
		{
			charaObject.renderer.material.mainTexture = tex[0];
		}
	}

	public void OnPressed()
	{
	}

	public void OnCardPressed()
	{
	}

	public RaidRoomInfoData.RoomMemberData GetRoomMemberData()
	{
		return _memberData;
	}

	private string GetExpireTimeText(int expireTime)
	{
		var time = EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime();
		// Seconds left until the expiry time, measured against server time.
		var limit = expireTime - time;
		var timeSpan = new TimeSpan(0, 0, limit);
		var day = GameString.GetString("HELPER_FORMAT_DAY");
		var hour = GameString.GetString("HELPER_FORMAT_HOUR");
		var min = GameString.GetString("HELPER_FORMAT_MINUTE");
		var result = string.Empty;

		// Picks days, then hours, then minutes, and rounds the total in that unit. For example,
		// 9000 s has Hours 2, and TotalHours 2.5 rounds to 2 because Math.Round rounds halves to
		// even. A time already past has negative Days and Hours and so falls through to a negative
		// minute count.
		if (timeSpan.Days >= 1)
		{
			result = string.Format(day, (int)Math.Round(timeSpan.TotalDays));
		}
		else if (timeSpan.Hours >= 1)
		{
			result = string.Format(hour, (int)Math.Round(timeSpan.TotalHours));
		}
		else
		{
			result = string.Format(min, (int)Math.Round(timeSpan.TotalMinutes));
		}
		return result;
	}
	
	private string GetLevelText(int currentLv, int maxLv)
	{
		// At or above the cap, this shows the max-level text instead of a number.
		if (currentLv >= maxLv)
		{
			return GameString.GetString("CARD_PARAM_MAXLV");
		}
		return GameString.GetString("CARD_LV") + currentLv;
	}

	public long GetMemberId()
	{
		return _memberData.memberID;
	}

	public int GetPosIndex()
	{
		return m_posIndex;
	}

	public void SetPosIndex(int val)
	{
		m_posIndex = val;
	}

	public void UpdateLeaderLabel(bool isLeader)
	{
		leaderLabel.SetActive(isLeader);
		leaderFrame.SetActive(isLeader);
	}

	private void OnMoveOutComplete()
	{
		// Destroys this row's whole GameObject, not just the component.
		GameObject.Destroy(gameObject);
	}
}
