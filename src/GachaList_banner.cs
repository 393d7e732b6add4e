using UnityEngine;

public class GachaList_banner : MonoBehaviour {
	[SerializeField]
	GameObject obj_img;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// This assigns the texture to obj_img's material.
	/// </summary>
	public void Setup(Texture2D _texture) {
		obj_img.renderer.material.mainTexture = _texture;
	}
}
