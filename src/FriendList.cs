/*
 * Fills one friend row from a FriendData and its leader card texture, and runs the row's three
 * buttons. A tap on the row opens the friend detail through FriendManager, and either a follow
 * button or a cheer button is shown, chosen by SetButtonType. Each press calls the matching on
 * action first and the off action once the request answers, so the owning screen can hold other
 * input meanwhile. Which buttons can be pressed is worked out in UpdateButtons from three fields:
 * the button type, the button state and the overall enable flag.
 */
using UnityEngine;
using System;
using System.Collections;

//フレンド一覧の1行: 名前・レベル・コメント・リーダーカード。行のタップで詳細、フォローと応援のボタン
public class FriendList : MonoBehaviour
{
	public enum BUTTON_TYPE
	{
		FOLLOW,
		CHEER,
	}

	public enum BUTTON_STATE
	{
		ENABLE,			//押せる (フォロー/応援していない)
		DISABLE,		//押せない
		FOLLOWING,		//フォロー中 (押すと解除)
		FOLLOW_OFF,		//フォローしていない (押すとフォロー)
		GREETABLE,		//応援できる
		GREETINGING,	//今日は応援済み
	}

	//行の高さ (プレハブの枠の高さ)
	[SerializeField]
	private float m_height = 110.0f;
	[SerializeField]
	private SysFontText m_nameText;
	[SerializeField]
	private SysFontText m_levelText;
	[SerializeField]
	private SysFontText m_commentText;
	[SerializeField]
	private GameObject m_chara;
	[SerializeField]
	private GameObject m_mutual;
	//未読メッセージ数
	[SerializeField]
	private SysFontText m_noReadText;
	[SerializeField]
	private GameObject m_ban;
	[SerializeField]
	private EX2D_Button m_profileButton;
	[SerializeField]
	private EX2D_Button m_followButton;
	[SerializeField]
	private EX2D_Button m_cheerButton;

	private FriendData m_data;
	private Texture2D m_texture;
	private BUTTON_TYPE m_buttonType;
	private BUTTON_STATE m_buttonState;
	private bool m_buttonEnable = true;

	//on は操作の開始 (親の画面を止める)、off は終了
	private Action m_onProfileOn, m_onProfileOff, m_onFollowOn, m_onFollowOff, m_onCheerOn, m_onCheerOff;

	public float GetHeight()
	{
		return m_height;
	}

	public void Setup(FriendData data, Texture2D texture, bool isMutual, bool isShowNoRead, bool isShowBan)
	{
		m_data = data;
		m_texture = texture;
		m_nameText.Text = data.name;
		m_levelText.Text = "Lv." + data.level;
		m_commentText.Text = data.appealComment;
		m_chara.renderer.material.mainTexture = texture;
		m_mutual.SetActive(isMutual);
		// The unread badge needs both the caller's flag and a count above zero. The ban mark
		// likewise needs both the caller's flag and the friend's BAN state.
		m_noReadText.gameObject.SetActive(isShowNoRead && data.noReadNum > 0);
		m_noReadText.Text = data.noReadNum.ToString();
		m_ban.SetActive(isShowBan && data.isBAN());
	}

	/// <summary>
	/// Only the button for the chosen type is active; the other stays hidden whatever the state.
	/// </summary>
	public void SetButtonType(BUTTON_TYPE type, BUTTON_STATE state)
	{
		m_buttonType = type;
		m_followButton.gameObject.SetActive(type == BUTTON_TYPE.FOLLOW);
		m_cheerButton.gameObject.SetActive(type == BUTTON_TYPE.CHEER);
		SetButtonState(state);
	}

	public void SetButtonState(BUTTON_STATE state)
	{
		m_buttonState = state;
		UpdateButtons();
	}

	public void SetDelegate(Action profileOn, Action profileOff, Action followOn, Action followOff, Action cheerOn, Action cheerOff)
	{
		m_onProfileOn = profileOn;
		m_onProfileOff = profileOff;
		m_onFollowOn = followOn;
		m_onFollowOff = followOff;
		m_onCheerOn = cheerOn;
		m_onCheerOff = cheerOff;
	}

	public void SetButtonEnable(bool enable)
	{
		m_buttonEnable = enable;
		UpdateButtons();
	}

	/// <summary>
	/// DISABLE and GREETINGING lock the follow and cheer buttons, and every other state leaves them
	/// pressable. Follow toggles, so both FOLLOWING and FOLLOW_OFF can be pressed. The row tap
	/// depends only on the overall flag.
	/// </summary>
	private void UpdateButtons()
	{
		m_profileButton.ButtonEnable = m_buttonEnable;
		bool pressable = m_buttonEnable && m_buttonState != BUTTON_STATE.DISABLE && m_buttonState != BUTTON_STATE.GREETINGING;
		m_followButton.ButtonEnable = pressable && m_buttonType == BUTTON_TYPE.FOLLOW;
		m_cheerButton.ButtonEnable = pressable && m_buttonType == BUTTON_TYPE.CHEER;
	}

	private static void Call(Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	//行のタップ: フレンドの詳細 (プロフィール)
	private void OnPressedProfile(EX2D_Button button)
	{
		if (ProfileManager.isEnable())
		{
			return;
		}
		Call(m_onProfileOn);
		// The detail screen can cheer, follow or unfollow too, so its answers are mirrored on this
		// row. A successful cheer marks a cheer row as done, and a follow or unfollow updates a
		// follow row. The fourth callback hands control back through the profile off action.
		EL_Singleton<FriendManager>.GetInstance().RequestFriendDetail(m_data, m_texture,
			(result, pointTotal) => { if (result >= 0) SetButtonState(m_buttonType == BUTTON_TYPE.CHEER ? BUTTON_STATE.GREETINGING : m_buttonState); },
			(result, status, total, list) => { if (result >= 0 && m_buttonType == BUTTON_TYPE.FOLLOW) SetButtonState(BUTTON_STATE.FOLLOWING); },
			(result, status, total) => { if (result >= 0 && m_buttonType == BUTTON_TYPE.FOLLOW) SetButtonState(BUTTON_STATE.FOLLOW_OFF); },
			() => Call(m_onProfileOff));
	}

	//フォロー中なら解除、でなければフォロー
	private void OnPressedFollow(EX2D_Button button)
	{
		if (ProfileManager.isEnable())
		{
			return;
		}
		Call(m_onFollowOn);
		// The buttons stay locked while the request is out, so a second press cannot send another
		// request.
		SetButtonEnable(false);
		if (m_buttonState == BUTTON_STATE.FOLLOWING)
		{
			EL_Singleton<FriendManager>.GetInstance().RequestDeleteFollowUser(m_data, (result, status, total) => {
				if (result >= 0)
				{
					// The state is written straight to the field, and SetButtonEnable below
					// refreshes the buttons from it. On failure the state is kept and the buttons
					// simply come back.
					m_data.isFollowing = false;
					m_buttonState = BUTTON_STATE.FOLLOW_OFF;
				}
				SetButtonEnable(true);
				Call(m_onFollowOff);
			});
		}
		else
		{
			EL_Singleton<FriendManager>.GetInstance().RequestAddFollowUser(m_data, (result, status, total, list) => {
				if (result >= 0)
				{
					m_data.isFollowing = true;
					m_buttonState = BUTTON_STATE.FOLLOWING;
				}
				SetButtonEnable(true);
				Call(m_onFollowOff);
			});
		}
	}

	//応援 (1日1回)
	private void OnPressedCheer(EX2D_Button button)
	{
		if (ProfileManager.isEnable() || m_buttonState != BUTTON_STATE.GREETABLE)
		{
			return;
		}
		Call(m_onCheerOn);
		SetButtonEnable(false);
		EL_Singleton<FriendManager>.GetInstance().RequestSendGreeting(m_data, false, (result, pointTotal) => {
			if (result >= 0)
			{
				// GREETINGING keeps the cheer button locked even after SetButtonEnable(true) runs,
				// so a friend can be cheered once from this row.
				m_buttonState = BUTTON_STATE.GREETINGING;
			}
			SetButtonEnable(true);
			Call(m_onCheerOff);
		});
	}
}
