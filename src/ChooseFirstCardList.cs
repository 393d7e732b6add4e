/*
 * Fills one row of the first-card dialog with a card's texture, name, HP, attack and description,
 * and reports the row's own index when its background button is pressed. Open must run before a
 * press reports anything, because it stores both the index and the callback.
 */
using UnityEngine;

/**
 * 初回ログイン時にカード選択ダイアログで使う選択枠のカード表示を制御する
 * */
public class ChooseFirstCardList : MonoBehaviour {
	public delegate void OnPressedDelegate(int _index);
	
	[SerializeField]
	private SysFontText	text_name;
	[SerializeField]
	private SysFontText	text_hp;
	[SerializeField]
	private SysFontText	text_atk;
	[SerializeField]
	private exSpriteFont	text_description;
	
	[SerializeField]
	private GameObject	obj_card;
	
	/// <summary>
	/// Row position assigned by the parent dialog and passed back unchanged on press, so the parent
	/// can look up the card.
	/// </summary>
	private int index;
	private OnPressedDelegate onPressedDelegate = null;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/// <summary>
	/// オープン
	/// </summary>
	/// <param name="userCardData">カードに関する情報</param>
	/// <param name="handle">ハンドル</param>
	public void Open(int _index, UserCardData userCardData, Texture2D texture, string description, OnPressedDelegate handle){
		index = _index;
		
		obj_card.renderer.material.mainTexture = texture;
		text_name.Text = userCardData.name;
		
		// GACHA_HP and GACHA_ATK are used as format strings, with the card value as their single
		// argument.
		text_hp.Text = string.Format(GameString.GetString("GACHA_HP"), userCardData.health);
		text_atk.Text = string.Format(GameString.GetString("GACHA_ATK"), userCardData.attack);
		text_description.text = description;
		text_description.Commit();
		onPressedDelegate = handle;
	}
	
	/// <summary>
	/// 背景がプッシュされた場合
	/// </summary>
	/// <param name="button">ボタンアタッチ用</param>
	private void OnPressedBG(EX2D_Button button){
		// A press before Open has set a handler does nothing.
		if (onPressedDelegate != null)
			onPressedDelegate(index);
	}
}
