/*
 * Caches card textures per cardID in three dictionaries, one per Size, selected through GetDict.
 * EditCardInfo registers and reads textures through Register and Load. Release and Clear drop
 * entries unless the cardID is in the release-lock list set by SetReleaseLockCardIDs, and that
 * lock covers all three sizes. Dropping an entry only removes the reference and does not destroy
 * the Texture2D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カードのテクスチャの登録・解放管理を行う。
/// </summary>
public class EditCardTextureManager : EL_Singleton<EditCardTextureManager>
{
	/// <summary>
	/// テクスチャサイズ。
	/// </summary>
	public enum Size
	{
		SMALL = 0,
		MIDDLE,
		MIDDLE_FRAME,
	}

	// テクスチャ。
	private Dictionary<int, Texture2D> smalls = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> middles = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> middleFrames = new Dictionary<int, Texture2D>();
	/// <summary>
	/// cardIDs that Release skips, and that Clear also skips unless ignoreReleaseLock is set.
	/// </summary>
	private List<int> m_releaseLockCardID = new List<int>();

	#region Singleton
	protected override void Initialize()
	{

	}
	#endregion

	/// <summary>
	/// 引数滲む合わせでDictionaryを取得。
	/// </summary>
	private Dictionary<int, Texture2D> GetDict(Size size)
	{
		if( size == Size.SMALL )
		{
			return smalls;
		}
		else if( size == Size.MIDDLE )
		{
			return middles;
		}
		else if ( size == Size.MIDDLE_FRAME )
		{
			return middleFrames;
		}
		// An unknown size yields null, which each caller below treats as a miss or a no-op.
		return null;
	}

	/// <summary>
	/// テクスチャを登録。
	/// </summary>
	public void Register( int cardID, Texture2D tex, Size size )
	{
		// Overwrites any texture already stored for the cardID. A null tex is stored as given:
		// Have then reports it as absent and Load returns null.
		Dictionary<int, Texture2D> dict = GetDict( size );
		if( dict == null ) return;

		if( dict.ContainsKey( cardID ) )
		{
			dict[ cardID ] = tex;
		}
		else
		{
			dict.Add( cardID, tex );
		}
	}

	/// <summary>
	/// 指定のテクスチャを保持しているかを返す。
	/// </summary>
	public bool Have(int cardID, Size size)
	{
		Dictionary<int, Texture2D> dict = GetDict(size);
		if (dict == null) return false;
		
		if (dict.ContainsKey(cardID))
		{
			return dict[cardID] != null;
		}
		return false;
	}

	/// <summary>
	/// テクスチャを返す。
	/// </summary>
	public Texture2D Load( int cardID, Size size)
	{
		Dictionary<int, Texture2D> dict = GetDict( size );
		if( dict == null ) return null;
		
		if( dict.ContainsKey( cardID ) == false ) return null;
		return dict[cardID];
	}

	/// <summary>
	/// テクスチャを解放。
	/// Texture2Dは破棄されない模様。
	/// </summary>
	public void Release( int cardID, Size size )
	{
		if( IsReleaseLock( cardID ) )
		{
			return;
		}

		Dictionary<int, Texture2D> dict = GetDict( size );
		if( dict == null ) return;
		
		if( dict.ContainsKey( cardID ) == false ) return;
		dict[cardID] = null;
		dict.Remove( cardID );
	}

	/// <summary>
	/// テクスチャを全部解放。
	/// </summary>
	public void Clear( Size size, bool ignoreReleaseLock = false )
	{
		Dictionary<int, Texture2D> dict = GetDict( size );
		if( dict == null ) return;
		

		// Iterates over a copy of the keys so that removing entries inside the loop does not break
		// the enumeration.
		foreach( int cardID in dict.Keys.ToArray() )
		{
			if( dict.ContainsKey( cardID ) == false ) continue;

			if( !ignoreReleaseLock && IsReleaseLock( cardID ) )
			{
				continue;
			}

			dict.Remove( cardID );
		}
	}

	/// <summary>
	/// 開放ロックするカードを指定する
	/// </summary>
	/// <param name="lockCardIDs">ロック対象カードID配列</param>
	public void SetReleaseLockCardIDs( int[] lockCardIDs )
	{
		// Replaces the whole list instead of adding to it, and drops duplicate IDs. A null array
		// throws from Distinct.
		m_releaseLockCardID = new List<int>( lockCardIDs.Distinct() );
	}

	/// <summary>
	/// 指定のカードが開放ロックされているかどうか
	/// </summary>
	/// <param name="cardID"></param>
	/// <returns></returns>
	private bool IsReleaseLock( int cardID )
	{
		return m_releaseLockCardID.Contains( cardID );
	}

	/// <summary>
	/// 全部のテクスチャをDebugに出力。
	/// </summary>
	public void PrintTextureAll()
	{
		Debug.Log("--- managing card textures ---");
		PrintTexture( Size.SMALL );
		PrintTexture( Size.MIDDLE );
		PrintTexture( Size.MIDDLE_FRAME );
	}

	/// <summary>
	/// テクスチャをDebugに出力。
	/// </summary>
	private void PrintTexture( Size size )
	{
		Dictionary<int, Texture2D> dict = GetDict( size );
		string text = string.Empty;
		if( dict != null )
		{
			foreach( var pair in dict )
			{
				text += string.Format("{0} {1}\n", pair.Key, pair.Value);
			}
		}
		// A dictionary with no entries produces no text, so it is logged as empty instead of with
		// its count.
		if( string.IsNullOrEmpty(text) )
		{
			Debug.Log(size + " empty");
		}
		else
		{
			Debug.Log( string.Format("{0} : {1} \n{2}", size, dict.Count, text) );
		}
	}
}
