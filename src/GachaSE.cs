using UnityEngine;

public class GachaSE : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// ガチャ用SEを再生する
    /// </summary>
    /// <param name="index">再生したいファイル名のインデックス</param>
    public void CallSE_Simple(int index)
    {
        // The index is cast directly to an SE value, so it must match the enum's order.
        SoundManager.GetInstance().Play((SoundManager.SE)index, -1);
    }

	/// <summary>
	/// SE再生
	/// </summary>
	public void CallSE(int sub_index) {
		// Always plays the Gacha sound; sub_index chooses which variation.
		SoundManager.GetInstance().Play(SoundManager.SE.Gacha,sub_index);
	}

	/// <summary>
	/// クリスタルガチャ用SE再生
	/// </summary>
	/// <param name="index">何番か</param>
	public void CallSE_crystal(int index) {
		// The sound is chosen by offset from CRYSTAL_GACHA, so the crystal sounds must be
		// consecutive in the enum.
		SoundManager.GetInstance().Play((SoundManager.SE)(SoundManager.SE.GachaOpen + index),-1);
	}

	/// <summary>
	/// １０連抽選用SE再生
	/// </summary>
	/// <param name="index">何番か</param>
	public void CallSE_10Len(int index) {
		// The sound is chosen by offset from GACHA_10, so the 10-draw sounds must be consecutive
		// in the enum.
		SoundManager.GetInstance().Play((SoundManager.SE)(SoundManager.SE.Gacha10Len_Thunder + index),-1);
	}
}
