/*
 * Sets the attached camera's orthographic size from the screen's aspect ratio at start, and
 * measures the gaps between the letterbox objects.
 */
using UnityEngine;

public class ResizeCamera : MonoBehaviour {
	public GameObject LetterBoxL;
	public GameObject LetterBoxR;

	public GameObject LetterBoxT;
	public GameObject LetterBoxB;

	void Start () 
	{
		Camera camera = GetComponent<Camera>();
		
		if(camera == null)
		{
			// carmeraがなかった
			return;
		}

		const float Base_Orthographic_Size = 400.0f;
        float ratio = (float)Screen.height / Screen.width;
		// The second term only wins on screens more than twice as tall as they are wide: 1080x1920
		// keeps 400, while 1125x2436 gives about 433.
		float orthographic_size = Mathf.Max(Base_Orthographic_Size, Base_Orthographic_Size * 0.5f * ratio);

		camera.orthographicSize = orthographic_size;
	}

	// Width取得
	public float GetWidth() 
	{
		// Returns 0 unless both side objects are assigned.
		if( LetterBoxL != null && LetterBoxR != null )
		{
			return Mathf.Abs( LetterBoxL.transform.position.x - LetterBoxR.transform.position.x );
		}

		return 0;
	}

	// Height取得
	public float GetHeight() 
	{
		if( LetterBoxT != null && LetterBoxB != null )
		{
			return Mathf.Abs( LetterBoxT.transform.position.y - LetterBoxB.transform.position.y );
		}

		return 0;
	}
}
