/*
 * Each frame, stretches this quad to the dialog camera's resized size and sets its material's
 * horizontal texture tiling and offset from the main UI camera's screen width.
 */
using UnityEngine;

public class TransitionScreen : MonoBehaviour
{
	private new Material mat;

	void Start()
	{
		var smr = GetComponent<MeshRenderer>();
		mat = smr.materials[0];
	}

	void Update()
	{
		Camera uiMainCamera = GameManager.GetInstance().UICamera;
		Camera uiCamera = GameManager.GetInstance().UICameraDialog;

		ResizeCamera resizeCamera = uiCamera.GetComponent<ResizeCamera>();
		Vector2 resizedSize = new Vector2(resizeCamera.GetWidth(), resizeCamera.GetHeight());

		// With screen width 2000 and resized width 1000, tiling is 2 / (2000 / 1000) = 1 and the
		// offset is (1 - 2) * -0.25 = 0.25. With equal widths, tiling is 2 and the offset is 0.
		transform.localScale = new Vector3(resizedSize.x * 1.0008f, resizedSize.y * 0.91f, 1);

		//テクスチャの横幅調整（テクスチャの表示数を増やす）
		mat.SetTextureScale("_MainTex", new Vector2(2f / (uiMainCamera.GetScreenWidth() / resizedSize.x), 1));

		//テクスチャの横幅調整に合わせたオフセット計算
		mat.SetTextureOffset("_MainTex", new Vector2(((2f / (uiMainCamera.GetScreenWidth() / resizedSize.x)) - 2f) * -0.25f, 0));
	}
}
