/// <summary>
/// Adds a recovery amount read from the first skill parameter, then lets the base read the skill
/// type.
/// </summary>
public class RaidSkillRecoverData : RaidSkillData {

	public int recoverParam;

	public RaidSkillRecoverData() {
	}

	public override void Deserialize(JSONObject obj) {
		recoverParam = obj.GetInt(WebSocketBase.PKT_K_SS_PARAM_1, 0);

		base.Deserialize(obj);
	}
}
