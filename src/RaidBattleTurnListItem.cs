/*
 * Fills one card in the turn list. SetData records the member, toggles the rarity effect and the
 * own-player glow, sets the numbered icon and requests the card's small image.
 * LoadCardImgCompleted applies the image when it arrives. GetMemberId lets RaidBattleTurnList find
 * the card for the member whose turn it is.
 */
using UnityEngine;
using System.Collections.Generic;

//====================================
// レイドのターン演出用ダイアログのキャラアイテム
//====================================
public class RaidBattleTurnListItem : MonoBehaviour
{
	//===========================================
	// 変数宣言
	//===========================================
	/// <summary>カードオブジェクト</summary>
	[SerializeField]
	private GameObject m_charaObject;
	/// <summary>ハイライト</summary>
	[SerializeField]
	private GameObject m_glow;
	/// <summary>カードエフェクト</summary>
	[SerializeField]
	private exSprite m_ssCardEffect;
	/// <summary>ユーザーナンバーのアイコン</summary>
	[SerializeField]
	private exSprite m_icon ;
	/// <summary>メンバーデータ</summary>
	private RaidRoomInfoData.RoomMemberData m_memberData;
	/// <summary>アイコン文字列</summary>
	string[] ICON = new string[] { "1", "2", "3", "4", "5" } ;

	//===========================================
	// 関数
	//===========================================
	/// <summary>
	/// 要素の情報を更新(カード)
	/// </summary>
	/// <param name="data">メンバーデータ</param>
	/// <param name="number">表示順</param>
	public void SetData(RaidRoomInfoData.RoomMemberData data, int number)
	{
		m_memberData = data;

		//高レアリティならカードエフェクトを再生
		if( data.cardData.rarity >= 9 )
		{
			// Rarity 9 and above turns the card effect on; anything lower turns it off.
			m_ssCardEffect.gameObject.SetActive(true);
		}else{
			m_ssCardEffect.gameObject.SetActive(false);
		}
		//ロード開始
		List<string> path = new List<string>();
		path.Add( Utils.GetCardIconPath(data.cardData.smallImg) );
		NetworkRequestManager.GetInstance().requestImagesByPath( path.ToArray(), LoadCardImgCompleted, 0 ) ;

		//自分のならハイライト表示
		m_glow.SetActive( data.isMe );

		//自分を判別しやすくする用アイコンを変更
		exAtlas a = m_icon.atlas;
		// number indexes ICON directly, so it must be 0 to 4; 0 gives gd_icon_1.
		m_icon.SetSprite( a, a.GetIndexByName("gd_icon_" + ICON[number]), false );
		m_icon.Commit();
	}
	/// <summary>
	/// ロード完了時に適用
	/// </summary>
	/// <param name="result">ロード結果</param>
	/// <param name="tex">ロード画像</param>
	void LoadCardImgCompleted(int result, Texture2D[] tex)
	{
		// Only the first texture is applied and the result code is not checked; an empty array
		// leaves the current texture.
		if(tex.Length>0)
		{
			m_charaObject.renderer.material.mainTexture = tex[0];
		}
	}

	/// <summary>
	/// メンバー固有ID取得
	/// </summary>
	/// <returns>メンバー固有ID</returns>
	public long GetMemberId()
	{
		return m_memberData.memberID;
	}
}
