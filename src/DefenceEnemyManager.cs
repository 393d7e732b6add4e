/*
 * Mirrors the enemy list held by the DefenceManager singleton as spawned character objects, one
 * per enemyID and roomID pair. updateEnemies adds characters for new unexpired entries, refreshes
 * HP and remaining time on known ones, and kills those no longer listed. Update separately drops
 * local entries whose end time has passed, once every three seconds. Route numbers come from a
 * RouteSelect pool so concurrent enemies draw distinct numbers, and go back to the pool on
 * removal. Initialize must run before either update method, since it fills the pools and supplies
 * the field, parent object and touch callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenceEnemyManager {

	static readonly int ENEMY_ROUTE_SKY_MAX = 5;
	static readonly int ENEMY_ROUTE_LAND_MAX = 5;

	static readonly float UPDATE_TIME = 3.0f;


	/// <summary>
	/// Local record pairing a spawned controller with the last server values; totalMin is the full
	/// lifetime in minutes, e.g. start 10:00 and end 11:30 give 90.
	/// </summary>
	private class LocalEnemyData {
		public DefenceCharaCtrl m_obj = null;
		public int m_enemyID = 0;
		public long m_roomID = 0;
		public int m_nowHP = 0;
		public int m_maxHP = 0;
		public DefenceEnemyData.SymbolType m_symbol;
		public DefenceField.PathType m_routeType = DefenceField.PathType.LAND;
		public int m_routeNo = 0;
		public System.DateTime startTime;
		public System.DateTime endTime;
		public double totalMin = 0;

	}
	
	/// <summary>
	/// Route numbers are split between a used and an unused list and moved between them, so a
	/// number is not handed out twice while it is held.
	/// </summary>
	private class RouteSelect {
		private List<int> m_usedRoute = new List<int>();
		private List<int> m_unusedRoute = new List<int>();

		public RouteSelect() {
		}

		public void Initialize( int maxNum ) {
			for( int i = 0; i < maxNum; ++i ) {
				m_unusedRoute.Add( i );
			}
		}

		/// <summary>
		/// Picks a random unused number; returns -1 once all are taken, e.g. on the sixth draw from
		/// a pool initialized with 5.
		/// </summary>
		public int popRoute() {
			if( m_unusedRoute.Count == 0 ) {
				return -1;
			}
			int ind = UnityEngine.Random.Range( 0, m_unusedRoute.Count );
			int no = m_unusedRoute[ind];
			m_usedRoute.Add( no );
			m_unusedRoute.RemoveAt( ind );
			return no;
		}
		/// <summary>
		/// Claims one given number, used when restoring a saved route; a number that is already
		/// used or was never in the pool is left as is.
		/// </summary>
		public void popRoute( int no ) {
			if( m_unusedRoute.Count == 0 ) {
				return;
			}
			for( int i = 0; i < m_unusedRoute.Count; ++i ) {
				if( m_unusedRoute[i] == no ) {
					m_usedRoute.Add( no );
					m_unusedRoute.RemoveAt( i );
					break;
				}
			}
		}
		/// <summary>
		/// Releases a number: it leaves the used list and is added to unused only if absent, so a
		/// double release makes no duplicate; a number not currently unused is added even if it was
		/// never drawn.
		/// </summary>
		public void pushRoute( int no ) {
			int i = 0;
			for( i = 0; i < m_usedRoute.Count; ++i ) {
				if( m_usedRoute[i] == no ) {
					m_usedRoute.RemoveAt( i );
					break;
				}
			}
			for( i = 0; i < m_unusedRoute.Count; ++i ) {
				if( m_unusedRoute[i] == no ) {
					return;
				}
			}
			m_unusedRoute.Add( no );
		}
	}

	RouteSelect m_routeSelectSky = new RouteSelect();
	RouteSelect m_routeSelectLand = new RouteSelect();

	List<LocalEnemyData> m_enemyCtrlList = new List<LocalEnemyData>();
	
	DefenceField m_fieldObj = null;
	GameObject m_charaRootObj = null;
	System.Func<GameObject, Vector3, GameObject> m_enemyTouchAction;

	
	/// <summary>
	/// Seconds gathered since the last expiry pass.
	/// </summary>
	float m_updateTime = 0;


	public bool IsEnemyEmpty() {
		return ( m_enemyCtrlList.Count == 0 );
	}


	public List<GameObject> GetEnemyObjList() {
		List<GameObject> list = new List<GameObject>();

		foreach( var i in m_enemyCtrlList ) {
			list.Add( i.m_obj.gameObject );
		}

		return list;
	}



	public void Initialize( DefenceField _fieldObj, GameObject charaRootObj, System.Func<GameObject, Vector3, GameObject> touchAction ) {
		m_fieldObj = _fieldObj;
		m_charaRootObj = charaRootObj;
		m_enemyTouchAction = touchAction;


		m_routeSelectSky.Initialize( ENEMY_ROUTE_SKY_MAX );
		m_routeSelectLand.Initialize( ENEMY_ROUTE_LAND_MAX );

	}


	public void Update() {

		// Subtracting instead of zeroing keeps the overshoot, e.g. a pass at 3.2s leaves 0.2, so
		// the next pass comes 2.8s later.
		m_updateTime += Time.deltaTime;
		if( m_updateTime >= UPDATE_TIME ) {
			m_updateTime -= UPDATE_TIME;

			UpdateEnemyTime();
		}
	}


	// 残り時間を再計算
	private void UpdateEnemyTime() {

		// 残り時間0になった

		List<LocalEnemyData> delList = new List<LocalEnemyData>();

		// Expired entries are gathered first and removed in a second loop, because removing from a
		// List inside its own foreach throws.
		foreach( var enemy in m_enemyCtrlList ) {
			if( enemy.endTime.CompareTo( EL_Singleton<DefenceManager>.GetInstance().GetNowTime() ) < 0 ) {
				delList.Add( enemy );
			}
		}

		foreach( var i in delList ) {
			m_routeSelectLand.pushRoute( i.m_routeNo );
			m_enemyCtrlList.Remove( i );
		}
	}


	/// <summary>
	/// Syncs local characters with DefenceManager.GetEnemyList in two passes, then re-sorts the
	/// window depths only if an enemy was added or removed.
	/// </summary>
	public void updateEnemies() {
		List<DefenceEnemyData> list = EL_Singleton<DefenceManager>.GetInstance().GetEnemyList();
		
		// リストに追加されていない敵を追加
		List<LocalEnemyData> delList = new List<LocalEnemyData>();
		bool sortFlg = false;

		foreach( var enemyInfo in list ) {
			// An entry already past its end time is skipped here, so it is neither spawned nor
			// given new HP in this pass.
			double restMin = GetRestMin( enemyInfo.endTime );
			if( restMin < 0 ) {
				continue;
			}
			
			bool isFitEnemy = true;
			foreach( var enemy in m_enemyCtrlList ) {
				if( ( enemy.m_enemyID == enemyInfo.enemyID ) && ( enemy.m_roomID == enemyInfo.roomID ) ) {
					isFitEnemy = false;
					enemy.m_nowHP = enemyInfo.hp;
					enemy.m_maxHP = enemyInfo.maxHp;
					break;
				}
			}

			if( isFitEnemy ) {
				sortFlg = true;

				LocalEnemyData local = new LocalEnemyData();
				local.m_obj = CreateEnemy().GetComponent<DefenceCharaCtrl>();
				local.m_enemyID = enemyInfo.enemyID;
				local.m_roomID = enemyInfo.roomID;
				local.m_symbol = enemyInfo.moveType;
				// SKY movement maps to the SKY path type; every other symbol maps to LAND.
				local.m_routeType = (DefenceField.PathType)( enemyInfo.moveType == DefenceEnemyData.SymbolType.SKY ? DefenceField.PathType.SKY : DefenceField.PathType.LAND );
				if( enemyInfo.isSceneOver ) {	// 飛んでいたかつシーン遷移
					local.m_routeNo = enemyInfo.savedRouteNo;
					// Reclaims the saved number so a fresh draw cannot hand the same route to
					// another enemy.
					m_routeSelectLand.popRoute( local.m_routeNo );
				} else {
					local.m_routeNo = m_routeSelectLand.popRoute();
					// Written back to the shared entry so a later scene change can restore the
					// same route; an exhausted pool yields -1, which DefenceField.getPathData
					// clamps to the first path.
					enemyInfo.savedRouteNo = local.m_routeNo;
				}
				local.startTime = enemyInfo.startTime;
				local.endTime = enemyInfo.endTime;
				local.m_nowHP = enemyInfo.hp;
				local.m_maxHP = enemyInfo.maxHp;
				local.totalMin = (local.endTime - local.startTime).TotalMinutes;

				local.m_obj.Initialize( local.m_enemyID, local.m_roomID, local.m_nowHP, local.m_maxHP, local.m_symbol, enemyInfo.difficultType, local.m_routeType, local.m_routeNo , local.startTime, local.endTime, m_fieldObj, enemyInfo.isSceneOver, m_enemyTouchAction );
				m_enemyCtrlList.Add( local );
			}
		}

		// リストから削除されている敵を削除
		foreach( var enemy in m_enemyCtrlList ) {
			// An enemy no longer in the server list is killed, its route released, and it is
			// removed after the loop, for the same reason as in UpdateEnemyTime.
			bool isHitEnemy = true;
			foreach( var enemyInfo in list ) {
				if( ( enemy.m_enemyID == enemyInfo.enemyID ) && ( enemy.m_roomID == enemyInfo.roomID ) ) {
					isHitEnemy = false;
					break;
				}
			}
			if( isHitEnemy ) {
				sortFlg = true;
				m_routeSelectLand.pushRoute( enemy.m_routeNo );
				enemy.m_obj.RequestDie();
				delList.Add( enemy );
			} else {
				// Surviving enemies get the HP stored in the first pass and minutes left, which
				// are negative once the end time has passed.
				enemy.m_obj.UpdateEnemyInfo( enemy.m_nowHP, enemy.m_maxHP, GetRestMin( enemy.endTime ) );
			}
		}

		foreach( var i in delList ) {
			m_enemyCtrlList.Remove( i );
		}



		if( sortFlg ) {
			SortEnemyWindowDepth();
		}
	}
	/// <summary>
	/// Sorts by end time ascending and gives offsets 0, 4, 8 and so on, so the enemy that ends
	/// soonest gets offset 0.
	/// </summary>
	private void SortEnemyWindowDepth() {
		m_enemyCtrlList.Sort( delegate( LocalEnemyData x, LocalEnemyData y ){
			double diff = ( x.endTime - y.endTime ).TotalSeconds;
			if( diff < 0 ) {
				return -1;
			}
			if( diff > 0 ) {
				return 1;
			}
			return 0;
		} );

		float offset = 0;
		foreach( var i in m_enemyCtrlList ) {
			i.m_obj.SetWindowDepth( offset );
			offset += 4f;
		}
	}

	/// <summary>
	/// Each call loads the character prefab and parents the new instance under the root passed to
	/// Initialize.
	/// </summary>
	private GameObject CreateEnemy() {
		GameObject obj = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Event/Defence/DefenceChara" ) );
		obj.transform.parent = m_charaRootObj.transform;
		return obj;
	}


	/// <summary>
	/// Minutes from the manager's current time to endTime, e.g. end 12:00 and now 11:58:30 give
	/// 1.5; negative once passed.
	/// </summary>
	private double GetRestMin( System.DateTime endTime ) {
		System.DateTime nowTime = EL_Singleton<DefenceManager>.GetInstance().GetNowTime();

		return ( endTime - nowTime ).TotalMinutes;
	}


}
