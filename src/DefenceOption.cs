/// <summary>
/// Options of the defence event, saved locally (Game.SaveData).
/// </summary>
public class DefenceOption {
	public const string SAVE_NAME_SHOUT = "DefenceOptionShout";	// 鼓舞表示 1:ON 0:OFF
}
