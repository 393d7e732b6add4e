/// <summary>
/// Reads the skill type as an integer cast to SkillType, with None when the key is absent;
/// subclasses add skill parameters.
/// </summary>
public class RaidSkillData : ReceiveDataBase {

	public enum SkillType {
		None,
		RecoverValue,		//!< 一定HP回復
		RecoverPercent,		//!< 割合HP回復
		Max,
	}

	public SkillType skillType;

	public RaidSkillData() {
	}

	public override void Deserialize(JSONObject obj) {
		skillType = (SkillType)obj.GetInt(WebSocketBase.PKT_K_SS_TYPE, (int)SkillType.None);
	}
}
