/*
 * Fills a large card icon from an EditCardInfo: character texture, attribute frame, race stamp,
 * rarity badge, HP/attack/cost labels, skill icon and, for rarity 9 and above, a type-based
 * background loaded through Resources. Initialize sets all of these and shows the status root.
 * InitializeHideStatus sets only the texture and frame and hides the status root. Each sprite name
 * is picked by a switch or if chain and handed to CommitSprite.
 */
using UnityEngine;

public class EditCardIconSetLarge : CardIconSetBase
{
	[SerializeField] private GameObject m_chara;
	[SerializeField] private GameObject m_statusRoot;
	[SerializeField] private GameObject m_background;
	[SerializeField] private exSprite m_attrFrame;
	[SerializeField] private exSprite m_rarity;
	[SerializeField] private exSprite m_evol;
	[SerializeField] private exSprite m_awake;
	[SerializeField] private exSprite m_skill;
	[SerializeField] private exSprite m_ssEffect;
	[SerializeField] private exSpriteFont m_hpLabel;
	[SerializeField] private exSpriteFont m_atkLabel;
	[SerializeField] private exSpriteFont m_costLabel;
	private GameObject m_labelObj;
	private GameObject m_cover;

	public void Initialize(EditCardInfo info)
	{
		m_chara.renderer.material.mainTexture = info.middleTex;

		RefreshAttrFrame(m_attrFrame, info.type, info.rarity);
		RefreshRaceStamp(info.race);
		RefreshRarity(m_rarity, info.rarity);

		RefreshStatusLabel(info.nowHp,info.attack,info.cost);

		RefreshSkill(info.skillTypeSP);

		// Rarity 9 is the threshold for the SS look, as in RefreshAttrFrame: rarity 9 loads the
		// background for info.type, while rarity 7 hides it.
		if(info.rarity >= 9)
		{
			m_background.SetActive(true);
			string path = Utils.GetSSCardBackgroundPath(info.type);
			Texture2D tex = (Texture2D)Resources.Load(path);
			m_background.renderer.material.mainTexture = tex;
		}
		else
		{
			m_background.SetActive(false);
		}
		m_statusRoot.gameObject.SetActive(true);

	}

	/// <summary>
	/// Race stamp, rarity, labels and skill icon are left as they were, but m_ssEffect is still
	/// toggled through RefreshAttrFrame.
	/// </summary>
	public void InitializeHideStatus(EditCardInfo info)
	{
		m_chara.renderer.material.mainTexture = info.middleTex;

		RefreshAttrFrame(m_attrFrame, info.type, info.rarity);

		m_statusRoot.gameObject.SetActive(false);

	}

	/// <summary>
	/// The frame goes to the sprite passed in, but m_ssEffect is always this icon's own. Example:
	/// attr 1 with rarity 9 gives "card_frame1_ss", and an unknown attr gives "ATTR_NOT_FOUND".
	/// </summary>
	public void RefreshAttrFrame(exSprite sprite, int attr, int rarity)
	{
		string str = string.Empty;

		switch (attr)
		{
		case 0:	
			str = "card_frame3";
			break;
		case 1:
			str = "card_frame1";
			break;
		case 2:
			str = "card_frame2";
			break;
		default:
			str = "ATTR_NOT_FOUND";
			break;
		}

		//レアリティSSなら
		if (rarity >= 9) {
			str += "_ss";
		}


		CommitSprite(sprite,str);

		//SS演出有り無し
		m_ssEffect.gameObject.SetActive(rarity>=9);
	}

	private void RefreshRaceStamp(int race)
	{
		// Any race other than 1 or 2 hides both stamps.
		m_evol.gameObject.SetActive(race==1);
		m_awake.gameObject.SetActive(race==2);
	}

	private void RefreshRarity(exSprite sprite, int rarity)
	{
		string render = string.Empty;

		// Rarity 8 and unlisted values fall through, so rarity 8 gives "RARITY_NOT_FOUND : 8".
		if(rarity==1) render = "rare_C";
		else if(rarity==2) render = "rare_Cplus";
		else if(rarity==3) render = "rare_B";
		else if(rarity==4) render = "rare_Bplus";
		else if(rarity==5) render = "rare_A";
		else if(rarity==6) render = "rare_Aplus";
		else if(rarity==7) render = "rare_S";
		else if(rarity==9) render = "rare_SS";
		else render = "RARITY_NOT_FOUND : " + rarity;

		CommitSprite(sprite,render);
	}


	private void RefreshStatusLabel(int hp,int atk,int cost)
	{
		m_hpLabel.text = hp.ToString();
		m_hpLabel.Commit();

		m_atkLabel.text = atk.ToString();
		m_atkLabel.Commit();


		m_costLabel.text = cost.ToString();
		m_costLabel.Commit();
	}

	private void RefreshSkill(int skillType)
	{
		string str = string.Empty;

		// Any other skill type passes an empty name.
		if(skillType==1) str = "icon_skill_attack";
		else if(skillType==2) str = "icon_skill_recovery";
		else if(skillType==3) str = "icon_skill_defense";
		else  str = string.Empty;

		CommitSprite(m_skill,str);
	}
}
