/*
 * Routes item purchases either to the native store or straight to item delivery. requestPurchase
 * sets the session token and host, then in the editor calls addItem with productId as given, and
 * on a device hands the purchase to Native.RequestPurchase with currentUrl. The buyItem overloads
 * strip the bundle identifier prefix and pass the short id to addItem, which notifies every
 * IPurchase component found in the scene.
 */
using UnityEngine;

public class ItemShop : EL_Singleton<ItemShop>
{
	public const string currentUrl = "quizwiz/shop.example";

	#region API METHODS

	protected override void Initialize()
	{
	}
	
	// 購入リクエスト
	public static void requestPurchase( string productId, string productName, int productPrice, int productCount )
	{
		// Dataを送る
		NetworkNative.setSidToken( PlayerPrefs.GetString( "token", null ) );
		NetworkNative.setHost();

		// エディター上の購入
		if( Application.isEditor  )
		{
			addItem( productId );
		}
		else
		{
			Native.RequestPurchase( productName, productId, productPrice, productCount, currentUrl );
		}
	}

	// Shop Part
	// 購入完了
	public void buyItem( string productId )
	{
		// A null id becomes an empty short id; Replace removes every occurrence of the prefix, not
		// just a leading one.
		string shortId = (productId != null)
			? productId.Replace( Property.BundleIdentifier + "." , string.Empty )
				: string.Empty;

		addItem( shortId );
	}

	/// <summary>
	/// The int parameter is never read; it only gives this static overload a signature distinct
	/// from the instance method.
	/// </summary>
	public static void buyItem( string productId, int dummy )
	{
		string shortId = (productId != null)
			? productId.Replace( Property.BundleIdentifier + "." , string.Empty )
				: string.Empty;

		addItem( shortId );
	}
	
	// アイテムの追加
	public static void addItem( string shortId )
	{
		MonoBehaviour[] objects = FindSceneObjectsOfType( typeof( MonoBehaviour ) ) as MonoBehaviour[];
		
		if( objects == null )
		{
			return;
		}
		
		foreach( var obj in objects )
		{
			IPurchase purchaser = obj as IPurchase;
			
			if( purchaser == null )
			{
				continue;
			}
			
			// Each matching component receives the same id; if none implement IPurchase, no one is
			// notified.
			purchaser.BuyItemComplete( shortId );
		}
	}
	#endregion API METHODS
}
