/// <summary>
/// Dialog results by name.
/// </summary>
public class DialogUtility
{
	public static class RESULT {
		// What the OK (and Yes) button closes with.
		public const int OK = DialogManager.RESULT_YES;
	}
}
