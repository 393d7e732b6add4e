/*
 * Pops open a day counter: the count is clamped to 0 to 99 and shown with one digit sprite or two,
 * then the panel is scaled from zero width to full width.
 */
using UnityEngine;

public class LoginBonusUI : MonoBehaviour {
	[SerializeField]
	private exSpriteAnimation	animation_count_1;
	[SerializeField]
	private exSpriteAnimation	animation_count_01;
	[SerializeField]
	private exSpriteAnimation	animation_count_10;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	/// <param name="count">Count.</param>
	public void Open(int count) {
		// 丸めこみ
		count = Mathf.Clamp(count,0,99);

		// 桁によって切り替え
		bool is_count_1 = count < 10;
		animation_count_1.gameObject.SetActive(is_count_1);
		animation_count_01.gameObject.SetActive(!is_count_1);
		animation_count_10.gameObject.SetActive(!is_count_1);

		if( is_count_1 ){
			animation_count_1.SetFrame( "dailyBonusCount", count );
		}
		else{
			animation_count_01.SetFrame( "dailyBonusCount", count % 10 );
			animation_count_10.SetFrame( "dailyBonusCount", count / 10 );
		}

		// まずは点にする
		transform.localScale = new Vector3( 0, 1, 1 );

		// 拡大！
		iTween.ScaleTo( gameObject, iTween.Hash(
			"x",1,
			"islocal",true,
			"time",0.25f));
	}

	
}
