using UnityEngine;

/// <summary>
/// One point of an enemy route on the event field. A SPEED node divides the move speed of its segment by its parameter.
/// </summary>
public class DefencePathNode : MonoBehaviour {
	public enum Type {
		NORMAL,
		SPEED,
	};

	#region SerializeField
	[SerializeField]
	private Type m_type = Type.NORMAL;

	[SerializeField]
	private int m_param = 1;
	#endregion

	public Type NodeType {
		get { return m_type; }
	}

	public int Param {
		get { return m_param; }
	}
}
