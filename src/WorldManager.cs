/*
 * Init turns banners back on and asks GameManager for the top menu and the quest bottom menu.
 * SetAreaData keeps the area list and logs each id and name. InvokeArea turns banners off, hands
 * the area to GameManager and then requests the area scene.
 */
using UnityEngine;
using System.Collections;

//ワールドマップ画面: World プレハブ (WorldMenu と同居) の進行役
public class WorldManager : EL_Singleton<WorldManager>
{
	//falseの間はイベントバナーを出さない
	public bool BannerEnable = true;

	private ArrayList m_areaDataList;

	protected override void Initialize()
	{
	}

	//メニューを出してワールド画面を開始する
	public void Init()
	{
		BannerEnable = true;
		EL_Singleton<GameManager>.GetInstance().InvokeTopMenu();
		EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.QUEST);
	}

	public void SetAreaData(ArrayList areaDataList)
	{
		m_areaDataList = areaDataList;
		//エリア名は画像で描かれるので、ここで読んだエリアを記録する
		string names = "";
		if (m_areaDataList != null)
		{
			// Each element is cast to AreaData, so any other type in the list throws
			// InvalidCastException.
			foreach (AreaData area in m_areaDataList)
			{
				names += " [" + area.id + "]" + area.name;
			}
		}
		Debug.Log("WorldManager.SetAreaData:" + names);
	}

	//エリアへ遷移 (カーテンは GameManager のフェード)
	public void InvokeArea(AreaData areaData)
	{
		BannerEnable = false;
		EL_Singleton<GameManager>.GetInstance().SetNextAreaData(areaData);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.AREA);
	}
}
