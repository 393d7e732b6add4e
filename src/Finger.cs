using UnityEngine;

/**
 * 指アイコンの向きを制御する
 * */
public class Finger : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	///  タイプ
	/// </summary>
	public enum TYPE{
		DOWN,
		UP,
		RIGHT,
		LEFT
	};
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(TYPE _type,bool isPlayAnimation=true){
		switch(_type){
		case TYPE.DOWN:	// 下
		{
			Vector2 scale = obj_finger.scale;		// ミラーリングしているため、毎回初期化を行う
			// DOWN is UP mirrored vertically with a y scale of -1, not a rotation.
			scale.y = -1;
			obj_finger.scale = scale;
			
			Quaternion rotation = obj_finger.gameObject.transform.localRotation;
			// UP and DOWN write the z component of the quaternion directly, so 0 resets the z part;
			// RIGHT and LEFT set a -90 and 90 degree Euler angle.
			rotation.z = 0;	// まわしてあれば元に戻す
			obj_finger.gameObject.transform.localRotation = rotation;
			break;
		}
		case TYPE.UP:	// 上
		{
			Vector2 scale = obj_finger.scale;		// ミラーリングしているため、毎回初期化を行う
			scale.y = 1;
			obj_finger.scale = scale;
			
			Quaternion rotation = obj_finger.gameObject.transform.localRotation;
			rotation.z = 0;	// まわしてあれば元に戻す
			obj_finger.gameObject.transform.localRotation = rotation;
			break;
		}
		case TYPE.RIGHT:	// 右
		{
			Vector2 scale = obj_finger.scale;		// ミラーリングしているため、毎回初期化を行う
			scale.y = 1;
			obj_finger.scale = scale;
			
			Quaternion rotation = obj_finger.gameObject.transform.localRotation;
			rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y, -90);
			obj_finger.gameObject.transform.localRotation = rotation;
			break;
		}
		case TYPE.LEFT:	// 左
		{
			Vector2 scale = obj_finger.scale;		// ミラーリングしているため、毎回初期化を行う
			scale.y = 1;
			obj_finger.scale = scale;
			
			Quaternion rotation = obj_finger.gameObject.transform.localRotation;
			rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y, 90);
			obj_finger.gameObject.transform.localRotation = rotation;
			break;
		}
		}
		
		// アニメーションを行うかの設定
		if (isPlayAnimation == false){
			SimpleITween simpleItween = GetComponentInChildren<SimpleITween>();
			simpleItween.isAutoPlay = false;
			simpleItween.Stop();
		}
	}
	
	[SerializeField]
	private exSprite obj_finger;
	
}
