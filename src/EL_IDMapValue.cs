// IDを持つインターフェイス
public interface EL_IDMapValue<T_ID> where T_ID:System.IComparable
{
	/// <summary>
	/// Returns this value's ID, which is IComparable, so IDs can be ordered.
	/// </summary>
	T_ID GetID();
}
