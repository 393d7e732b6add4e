using UnityEngine;

//ex2Dのボタン: タップは prefab の配線どおり対象へメッセージで届く。ここはボタンの状態だけを持つ
public class EX2D_Button : MonoBehaviour
{
	//falseの間は押せない
	public bool ButtonEnable = true;
	//端末の戻るキーでこのボタンを押したことにする
	public bool IsLinkedInBackButton = false;
	//押した時に拡大縮小の演出をする
	public bool ButtonScaleAction = true;
	//押した時のSE
	public SoundManager.SE ClickSoundIndex = SoundManager.SE.Decide;
	//ボタンの別名 (ログなどで使う)
	public string AliasName = "";
}
