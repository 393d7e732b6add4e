/*
 * Holds one purchasable product: store id, names, icon, prices before and after tax, a discount
 * text and the VIP level it needs. json2Data reads the strings through the Unicode conversion and
 * the numbers as ints. validateData requires an id, a name and a positive price.
 */
using UnityEngine;
using System;

/// <summary>
/// Serializable lets Unity and .NET serializers include this type's public fields.
/// </summary>
[Serializable]
public class PurchaseItemData : AbstractData {

    public string productId;
    public string productName;
    public string name;
    public string iconImg;
    public int price;//税抜き価格
    public int priceIncludeTax;//税込み価格
    public string discount;
    public int needVipLevel;

    // メソッド
    public PurchaseItemData() {
	}

	public override void json2Data(JSONObject jsonObject){
        productId			= convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"productId"));
		productName 		= convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"productName"));
		name 				= convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"name"));
        iconImg 			= convertJSONUnicode2UTF8(getJsonStrField(jsonObject,"iconImg"));
		price 				= getJsonIntField(jsonObject,"price");
		priceIncludeTax 	= getJsonIntField(jsonObject,"priceIncludeTax");
        discount            = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "discount"));
        needVipLevel = getJsonIntField(jsonObject, "needVipLevel");
	}
	
	public void printPresent() {
		Debug.Log("productId: " + productId + ", name: " + name 
		          + ", iconImg: " + iconImg + ", price: " + price 
		          + ", priceIncludeTax: " + priceIncludeTax 
                  + ", discount: " + discount);
	}
	
    public override bool validateData(){
		// Needs a non-empty productId and name and a price above 0, so a price of 0 fails.
		// productId and name must be non-null here, since their Length is read directly.
		if (productId.Length>0 && name.Length>0 && price>0){return true;}
		return false;
	}
}
