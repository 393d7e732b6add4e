using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mini map of the event field: one icon per enemy, placed by the enemy's x and z inside the given field area.
/// </summary>
public class DefenceMiniMap : MonoBehaviour {
	public class MapObject {
		public int uniqueID;
		public GameObject obj;
	};

	#region SerializeField
	[SerializeField]
	private GameObject m_iconBase;		// アイコンの元

	[SerializeField]
	private float m_mapSize = 300f;		// マップ表示の一辺
	#endregion

	private List<MapObject> m_mapObjList = new List<MapObject>();
	private List<GameObject> m_iconList = new List<GameObject>();
	private Rect m_area;


	public void Open( List<MapObject> mapObjList, Rect area ) {
		m_mapObjList = mapObjList;
		m_area = area;
		m_iconBase.SetActive( false );
		foreach( var mapObj in m_mapObjList ) {
			var icon = (GameObject)Instantiate( m_iconBase );
			icon.name = "icon" + mapObj.uniqueID;
			icon.transform.parent = transform;
			icon.transform.localScale = Vector3.one;
			m_iconList.Add( icon );
		}
		UpdateIcons();
	}

	void Update() {
		UpdateIcons();
	}

	/// <summary>
	/// Enemies move on the field, so the icons follow them; an enemy that is gone hides its icon.
	/// </summary>
	private void UpdateIcons() {
		for( int i = 0; i < m_iconList.Count; ++i ) {
			var obj = m_mapObjList[i].obj;
			m_iconList[i].SetActive( obj != null );
			if( obj == null ) {
				continue;
			}
			float x = ( obj.transform.position.x - m_area.x ) / m_area.width;
			float y = ( obj.transform.position.z - m_area.y ) / m_area.height;
			m_iconList[i].transform.localPosition = new Vector3( ( Mathf.Clamp01( x ) - 0.5f ) * m_mapSize, ( Mathf.Clamp01( y ) - 0.5f ) * m_mapSize, -1f );
		}
	}

	private void OnPressedClose( EX2D_Button button ) {
		Destroy( gameObject );
	}
}
