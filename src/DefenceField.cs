/*
 * Holds the land paths, sky paths and attack-point objects set in the inspector. getPathData
 * clamps an out-of-range index to the first or last path instead of throwing, e.g. -1 gives the
 * first and 7 with five paths gives the last. Initialize has every path generate its route, and
 * Update calls it on every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceField : MonoBehaviour {
	/// <summary>
	/// getPathData treats every type other than LAND, MAX included, as sky.
	/// </summary>
	public enum PathType {
		LAND,
		SKY,
		MAX
	};


	#region SerializeField
	[SerializeField]

	private List<DefencePath> m_landPathData;

	[SerializeField]

	private List<DefencePath> m_skyPathData;
	#endregion



	#region SerializeField
	[SerializeField]

	private List<GameObject> m_attackPoint;

	#endregion


	#region Public Method
	public DefencePath getPathData( PathType type, int num ) {
		if( type == PathType.LAND ) {
			if( num >= m_landPathData.Count ) {
				return m_landPathData[m_landPathData.Count - 1];
			}
			else if( num < 0 ) {
				return m_landPathData[0];
			}
			return m_landPathData[num];
		}
		else {
			if( num >= m_skyPathData.Count ) {
				return m_skyPathData[m_skyPathData.Count - 1];
			}
			else if( num < 0 ) {
				return m_skyPathData[0];
			}
			return m_skyPathData[num];
		}
	}




	public Vector3 GetAttackPoint( int no ) {
		// An invalid index logs a warning and yields the world origin rather than throwing.
		if( no >= m_attackPoint.Count || no < 0 ) {
			Debug.LogWarning( "Attack Point Index Over" );
			return Vector3.zero;
		}
		return m_attackPoint[no].transform.position;
	}


	public void Initialize() {
		foreach( var i in m_landPathData ) {
			i.GenerateRoutePath();
		}
		foreach( var i in m_skyPathData ) {
			i.GenerateRoutePath();
		}

	}




	#endregion



	void Start() {
	}
	
	// Update is called once per frame
	void Update() {
		Initialize();


	}
}
