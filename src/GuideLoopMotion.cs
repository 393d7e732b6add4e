using UnityEngine;

/**
 * @file GuideLoopMotion.cs
 * @brief カード表示にて、指の動きのループアニメーション
 * @par アルゴリズムの論理詳細
 *  決められた距離を上下移動する
 * @bug 
 * なし
 */
public class GuideLoopMotion : MonoBehaviour {
	
	private Vector3 StartPosition;

	private float MOVE_VAL_Y  = 20.0f;    //Y移動距離
	
	// Use this for initialization
	void Start () 
	{
		// The world position is read once, so each loop returns to the spot the hand held at
		// Start.
		StartPosition = gameObject.transform.position;   //初期位置の取得
		LoopMotionTween( StartPosition.y - MOVE_VAL_Y, StartPosition.x);   // ITWeen 上方向
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	//ループ動作用ITWeen
	private void LoopMotionTween( float in_y = 0.0f, float in_x = 0.0f) 
	{
		// Each pass drops 20 units in 0.3 seconds and then snaps back, giving a one-way motion
		// rather than a back-and-forth.
		iTween.MoveTo(gameObject, iTween.Hash("y", in_y, "x", in_x, "time", 0.3f, "easeType", iTween.EaseType.linear, "oncomplete", "LoopMotionTween_CompleteHandler", "oncompletetarget", gameObject));
	}
	
	//ループ動作用ITWeen完了時処理  (再スタート) 
	private void LoopMotionTween_CompleteHandler()
	{
		
		Debug.Log("|----CardCatchTween_CompleteHandler----|");
		Debug.Log("|------------------------------------------|");
		
		// 1.Positionを元に戻し
		gameObject.transform.position = StartPosition;
		// 2.再度ループ動作を開始する
		LoopMotionTween( StartPosition.y - MOVE_VAL_Y, StartPosition.x);
	}

}
