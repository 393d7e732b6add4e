using UnityEngine;

public class DefenceMaskCamera : MonoBehaviour {

		public Camera		m_camera;
		public Vector2		m_rectPos = Vector2.zero;
		public Vector2		m_rectSize = new Vector2(200f, 200f);

		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void Update () {
				// The rect is set again every frame, so inspector or script changes take effect at
				// once. Values are in pixels.
				m_camera.pixelRect = new Rect(m_rectPos.x, m_rectPos.y, m_rectSize.x, m_rectSize.y);
		}
}
