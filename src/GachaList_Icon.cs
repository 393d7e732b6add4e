using UnityEngine;

public class GachaList_Icon : MonoBehaviour {
	[SerializeField]
	GameObject m_icon;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// This replaces the shared material's texture on the icon renderer.
	/// </summary>
	public void SetIconTexture(Texture2D tex) {
		m_icon.renderer.material.mainTexture = tex;
	}
}
