using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An enemy route on the event field: its nodes in order, from the appearing point to the goal.
/// </summary>
public class DefencePath : MonoBehaviour {

	#region SerializeField
	[SerializeField]
	private List<DefencePathNode> m_nodeList;
	#endregion

	private List<Vector3> m_routePath = new List<Vector3>();


	#region Public Method
	/// <summary>
	/// Reads the node positions again, so moved nodes take effect at once.
	/// </summary>
	public void GenerateRoutePath() {
		m_routePath.Clear();
		foreach( var node in m_nodeList ) {
			m_routePath.Add( node.transform.position );
		}
	}

	public int GetPathCount() {
		return m_routePath.Count;
	}

	/// <summary>
	/// The point at rate (0 to 1) of the way from node no to the next one; out-of-range numbers are clamped to the ends.
	/// </summary>
	public Vector3 GetPathTarget( int no, float rate ) {
		if( m_routePath.Count <= 0 ) {
			return Vector3.zero;
		}
		int from = Mathf.Clamp( no, 0, m_routePath.Count - 1 );
		int to = Mathf.Clamp( no + 1, 0, m_routePath.Count - 1 );
		return Vector3.Lerp( m_routePath[from], m_routePath[to], rate );
	}

	public DefencePathNode.Type getNodeType( int no ) {
		return GetNode( no ) != null ? GetNode( no ).NodeType : DefencePathNode.Type.NORMAL;
	}

	public int getNodeParam( int no ) {
		return GetNode( no ) != null ? GetNode( no ).Param : 1;
	}
	#endregion

	private DefencePathNode GetNode( int no ) {
		if( no < 0 || no >= m_nodeList.Count ) {
			return null;
		}
		return m_nodeList[no];
	}
}
