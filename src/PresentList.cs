/*
 * Fills one row of a present list from a PresentData and reports presses back through a delegate.
 * Setup must run first, because it stores the row id, data, texture and handler that the press
 * handler and getters read. One switch on the present type picks the title text. A second switch
 * on the same type chooses which icon parts are shown and which sprite they use.
 */
using UnityEngine;
public class PresentList : MonoBehaviour
{
	/// <summary>
	/// The handler receives the row id given to Setup together with its present data.
	/// </summary>
	public delegate void OnPressedDelegate(int id,PresentData data);

	[SerializeField] private SysFontText text_title;

	[SerializeField] private SysFontText text_message;

	[SerializeField] private exSprite Button;

	[SerializeField] private GameObject icon_chara;

	[SerializeField] private exSprite icon_frame;

	[SerializeField] private exSprite icon_bg;

	[SerializeField] private exSprite icon_common;

	[SerializeField] private GameObject icon_ss_card_effect;

	[SerializeField] private exSpriteBorder obj_BG;

	private PresentList.OnPressedDelegate onPressedDelegate;

	private PresentData present_data;

	private Texture2D present_texture;

	private int list_id;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Setup(int id, PresentData data, Texture2D texture, PresentList.OnPressedDelegate handler)
	{
		this.list_id = id;
		this.present_data = data;
		this.present_texture = texture;
		this.onPressedDelegate = handler;
		switch ((Consts.PRESENT_TYPE)this.present_data.type)
		{
		case Consts.PRESENT_TYPE.MONEY:
			// Currency presents format a localized template with typeValue, cards use the card
			// name, and every other type uses titletext.
			this.text_title.Text = string.Format(GameString.GetString("SYS_MONEY_UNION"), this.present_data.typeValue);
			break;
		case Consts.PRESENT_TYPE.FP:
			this.text_title.Text = string.Format(GameString.GetString("SYS_FP_UNION"), this.present_data.typeValue);
			break;
		case Consts.PRESENT_TYPE.CRYSTAL:
			this.text_title.Text = string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), this.present_data.typeValue);
			break;
		case Consts.PRESENT_TYPE.CARD:
			this.text_title.Text = this.present_data.card.name;
			break;
		default:
			this.text_title.Text = this.present_data.titletext;
			break;
		}
		this.text_message.Text = this.present_data.text;
		switch ((Consts.PRESENT_TYPE)this.present_data.type)
		{
		case Consts.PRESENT_TYPE.MONEY:
		case Consts.PRESENT_TYPE.FP:
		case Consts.PRESENT_TYPE.CRYSTAL:
			this.icon_chara.SetActive(false);
			this.icon_frame.gameObject.SetActive(false);
			this.icon_bg.gameObject.SetActive(false);
			// type 2 picks "present_crystal", type 3 picks "present_mate", and any other value in
			// this branch picks "present_money".
			this.icon_common.SetSprite(this.icon_common.atlas, this.icon_common.atlas.GetIndexByName("present_" + ((this.present_data.type != 2) ? ((this.present_data.type != 3) ? "money" : "mate") : "crystal")), false);
			this.icon_common.Commit();
			this.icon_ss_card_effect.SetActive(false);
			break;
		case Consts.PRESENT_TYPE.CARD:
			this.icon_common.gameObject.SetActive(false);
			this.icon_chara.renderer.material.mainTexture = this.present_texture;
			Cards.ReplaceFrame(this.icon_frame, data.card.attr, data.card.rarity);
			// Only cards with rarity 9 or higher show the extra card effect.
			this.icon_ss_card_effect.SetActive(data.card.rarity >= 9);
			break;
		case Consts.PRESENT_TYPE.RANDOM_PRESENT:
			this.icon_chara.SetActive(false);
			this.icon_frame.gameObject.SetActive(false);
			this.icon_bg.gameObject.SetActive(false);
			// presentLevel 0, 1 and 2 choose the golden, sliver and copper box sprites; any other
			// level falls to the green box.
			if (this.present_data.presentLevel == 0)
			{
				this.icon_common.SetSprite(this.icon_common.atlas, this.icon_common.atlas.GetIndexByName("present_box_golden"), false);
			}
			else if (this.present_data.presentLevel == 1)
			{
				this.icon_common.SetSprite(this.icon_common.atlas, this.icon_common.atlas.GetIndexByName("present_box_sliver"), false);
			}
			else if (this.present_data.presentLevel == 2)
			{
				this.icon_common.SetSprite(this.icon_common.atlas, this.icon_common.atlas.GetIndexByName("present_box_copper"), false);
			}
			else
			{
				this.icon_common.SetSprite(this.icon_common.atlas, this.icon_common.atlas.GetIndexByName("present_box_green"), false);
			}
			// The box icon is moved to x -175, and the row button switches to the "shop_use"
			// sprite.
			this.icon_common.transform.localPosition = new Vector3(-175f, 0f, -1f);
			this.icon_common.Commit();
			this.icon_ss_card_effect.SetActive(false);
			this.Button.SetSprite(this.Button.atlas, this.Button.atlas.GetIndexByName("shop_use"), false);
			this.Button.Commit();
			break;
		case Consts.PRESENT_TYPE.VIP_POINT:
			this.icon_chara.SetActive(false);
			this.icon_frame.gameObject.SetActive(false);
			this.icon_bg.gameObject.SetActive(false);
			this.icon_common.SetSprite(this.icon_common.atlas, this.icon_common.atlas.GetIndexByName("vip_point_icon"), false);
			this.icon_common.transform.localPosition = new Vector3(-175f, 0f, -1f);
			this.icon_common.Commit();
			this.icon_ss_card_effect.SetActive(false);
			break;
		// Other types show the given texture on the character icon and hide the common icon and
		// frame; the background keeps its prefab state.
		default:
			Debug.Log("Consts.PRESENT_TYPEConsts.PRESENT_TYPEConsts.PRESENT_TYPE >=5");
			this.icon_common.gameObject.SetActive(false);
			this.icon_frame.gameObject.SetActive(false);
			this.icon_chara.renderer.material.mainTexture = this.present_texture;
			break;
		}
	}

	/// <summary>
	/// Does nothing when Setup was given no handler.
	/// </summary>
	private void OnPressed(EX2D_Button button)
	{
		if (this.onPressedDelegate != null)
		{
			this.onPressedDelegate(this.list_id, this.present_data);
		}
	}

	public PresentData GetPresentData()
	{
		return this.present_data;
	}

	public Texture2D GetPresentTexture()
	{
		return this.present_texture;
	}

	/// <summary>
	/// The row height is taken from the background border's height.
	/// </summary>
	public float GetHeight()
	{
		return this.obj_BG.height;
	}
}
