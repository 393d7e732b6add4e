/*
 * Runs the card selling window, with a fixed row of sell slots. A card sent from the inventory
 * fills the first empty slot and is marked selected. Removing a slot gives its card back to the
 * inventory and shifts later slots left. Submitting gathers the filled slots, asks for
 * confirmation if any card is rare, then sends a sell request with touch blocked until it
 * completes and every slot is emptied. After each change, Refresh updates the submit button, the
 * inventory and both money labels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// カード売却ウィンドウ
/// </summary>
public class SellCardWindow : EditCardWindowBase
{
	[SerializeField]
	private List<SellCardCell> m_cells;

	[SerializeField]
	private EffectableLabel m_moneyLabel;

	[SerializeField]
	private EffectableLabel m_sellTotalMoneyLabel;

	// 戻るボタンが押された後に実行されるコールバック
	private Action m_onBack;

	// highQuality以上のカードを選択したときに警告を出すやーつ
	private readonly int RARITY_CONFILM = 3;

	public void Initialize( Action onBack )
	{
		m_onBack = onBack;
		SetupCommonUI();

		// Slots are numbered in list order so each cell knows its position.
		int index = 0;
		foreach ( var cell in m_cells )
		{
			cell.Entry( this );
			cell.InitializeAsEmpty();
			cell.Index = index;
			++index;
		}

		// ソートボタンを押下した時に売却スロットの移動を停止するための処理
		m_inventory.SetOnPushSortButton( StopTranslation );

		Refresh();
		
		if (EL_Singleton<PlayersStatus>.GetInstance().IsSimpleCardTutorial)
		{
			EL_Singleton<EditCardTutorialManager>.GetInstance().TrySimpleSellTutorialDialog();
		}
	}

	// cellがコレに属するインベントリでドラッグされた時のコールバック
	public void OnDrag( SellCardCell cell )
	{
		StopTranslation();
	}

	// 移動停止よばわり
	private void StopTranslation()
	{
		foreach ( var c in m_cells )
		{
			c.StopTranslation();
		}
	}

	// cellにinfoが飛んできたときのコールバック
	// 売却インベントリに飛んできたものとしてセルの挙動を決定する
	public bool OnReceive( SellCardCell cell, EditCardInfo info )
	{
		StopTranslation();

		// The receiving cell is not used: cards always go to the first empty slot, so slots fill
		// left to right.
		var empty = FindEmpty();
		if ( empty == null )
		{
			Debug.LogWarning( "full" );
			// When every slot is full, nothing changes and false is returned.
			return false;
		}

		// 空いているセルにInfoをセットして、IsSelectedをたてる
		empty.Initialize( info );
		info.IsSelected = true;
		// Marks the card as in use; DoLeftJustifiy undoes both flags when it leaves the slot.
		info.IsSettableFavorite = false;
		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.CARD_SET );

		return true;
	}

	// cellが売却インベントリから外れる
	public void OnRemove( SellCardCell cell )
	{
		StopTranslation();
		DoLeftJustifiy( cell );
		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.CARD_REMOVE );
	}

	// 売却可能かどうか
	private bool IsSellable()
	{
		return m_cells.Any( c => !c.IsEmpty );
	}
#region 確定時のアレ
	protected override void OnSubmit()
	{
		StopTranslation();
		if ( !IsSellable() )
		{ return; }

		// 空でないセルのInfoをリストにするのだ
		var infos = m_cells.Where( c => !c.IsEmpty )
						   .Select( c => c.CurrentInfo ).ToArray();

		// highQuality以上のカードが含まれていれば警告
		if ( infos.Any( i => i.rarity >= RARITY_CONFILM ) )
		{
			ShowRareConfirmDialog( ( r ) =>
			{
				// OKならリクエスト
				if ( r == 1 )
				{
					RequestSell( infos );
				}
			} );
		}
		else
		{
			RequestSell( infos );
		}
	}

	// 確定
	private void RequestSell( EditCardInfo[] infos )
	{
		// Touch stays blocked until OnCompleteSell releases it.
		BlockTouch( true );

		EL_Singleton<SellCardScene>.GetInstance().RequestSell( infos,
															   OnCompleteSell );
	}

	// リクエスト完了時のアレ
	private void OnCompleteSell()
	{
		// 全部空にする。同じカードがインベントリにあることもあり得るので、検索しなくて良い
		foreach ( var c in m_cells )
		{ c.InitializeAsEmpty(); }

		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.CARD_SELL );
		Refresh();

		BlockTouch( false );
	}
#endregion
	private SellCardCell FindEmpty()
	{
		foreach ( var cell in m_cells )
		{
			if ( cell.IsEmpty )
			{
				return cell;
			}
		}
		return null;
	}

	public void Refresh()
	{
		RefreshSubmitBtn( EditCardCommonUI.SubmitType.SELL,
						  IsSellable() );
		m_inventory.Refresh();

		m_moneyLabel.SetText( GetMoneyText(),
							  EffectableLabel.Effect.NONE );
		m_sellTotalMoneyLabel.SetText( GetSellTotalMoneyText(),
									   EffectableLabel.Effect.NONE );
	}

	// 左詰めなんだファ
	private void DoLeftJustifiy( SellCardCell cell )
	{
		// 先にインベントリからセルと同じカードを持つセルを探し出して
		InventoryCardCell c = m_inventory.SearchCell( cell.CurrentInfo );
		// 元の状態にもどした上でアレ（初期化）して、IconTranslateで移動
		cell.CurrentInfo.IsSelected = false;
		cell.CurrentInfo.IsSettableFavorite = true;
		if ( c != null )
		{
			c.Initialize( cell.CurrentInfo,
						  false );
			cell.IconTranslate( c.transform,
								() => { } );
		}
		else
		{
			// 見つからなかったのでファ…
		}
		cell.InitializeAsEmpty();

		// Example with slots A B C D and an empty fifth: removing B shifts C and D one slot left,
		// and the last slot is emptied.
		int index = m_cells.IndexOf( cell );
		if (index >= m_cells.Count - 1)
		{
			return;
		}
		// 次の要素が空ならすでに左詰め余地がないということ
		if (m_cells[index + 1].IsEmpty)
		{
			return;
		}

		// だんだんしていくファ
		for ( int i = index; i + 1 < m_cells.Count; i++ )
		{
			SellCardCell v = m_cells[i];
			SellCardCell n = m_cells[i + 1];

			// Each slot takes the next slot's info, and only filled slots slide their icon across,
			// refreshing the target when the slide ends.
			v.SetReceivableIconTrans( n.CurrentInfo );
			if ( !n.IsEmpty )
			{
				n.IconTranslate( v.transform,
								 () => { v.Refresh(); } );
			}
		}
		// 最後のやつは空になる
		m_cells.Last().InitializeAsEmpty();
	}

	// 警告ダイアログよびわり
	private void ShowRareConfirmDialog( Action<int> onClose )
	{
		string title = GameString.GetString( "CARD_SELL_DIALOG_TITLE" );
		string text = GameString.GetString( "CARD_SELL_DIALOG_WARNING_RARE" );
		
		UnityEngine.Object.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( 2,
																 title,
																 text );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( onClose );
	}

#region 戻るボタン
	protected override void OnBack()
	{
		StopTranslation();
		m_onBack();
	}
#endregion
	// 表示メソッドすぺしゃり
	private string GetMoneyText()
	{
		// Formats with group separators, so 1234567 becomes 1,234,567.
		return EL_Singleton<PlayersStatus>.GetInstance().Money.ToString( "#,0" );
	}

	private string GetSellTotalMoneyText()
	{
		int sum = 0;
		// Sums the prices of the filled slots after the localized total label.
		foreach ( var c in m_cells.Where( c => !c.IsEmpty ) )
		{
			sum += c.CurrentInfo.price;
		}
		return string.Format( "{0}{1}", 
							  GameString.GetString( "CARD_SELL_TOTAL" ),
							  sum.ToString( "#,0" ) );
	}
}
