/*
 * Mutable holder that pairs a place's sequence number with the number of cards retrieved there.
 */
using UnityEngine;


public class DungeonTextureCount {
	public int index;	//場所の通番
	public int retrievedCount;	//回収できたカード数
	
	//-------------------------------------------
	// コンストラクタ
	//-------------------------------------------
	public DungeonTextureCount()
    { 
	}

}
