using UnityEngine;

public class Badge : MonoBehaviour {

	[SerializeField]
	private exSpriteFont text_number;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// バッジの表示数値
	/// </summary>
	/// <param name="num">表示したい数値</param>
	/// <param name="num_max">表示しようとしてる数値が表示しきれない場合に一段階まで繰り上げられる</param>
	public void SetNumber(int num, int num_max = int.MaxValue){

		// Values above num_max are capped with a plus sign; with num_max 99, 150 shows as 99+ and
		// 99 shows as 99. The default max means no cap.
		text_number.text = (num > num_max) ? num_max.ToString() + "+": num.ToString();

		
		// Commit is needed for the sprite font to rebuild with the new text.
		text_number.Commit();
	}
}
