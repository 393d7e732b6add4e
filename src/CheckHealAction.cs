using UnityEngine;

/// <summary>
/// Claims the free mana refill of the current claim hours; the result is the claim status.
/// </summary>
public class CheckHealAction : AbstractNetworkAction
{
	public virtual void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/user/checkheal";
		openConnection();
	}

	protected override void doAction(string rawDecryptedData)
	{
		JSONObject jsonObject = decrypt2JSON(rawDecryptedData);
		NetworkRequestManager.GetInstance().recieveCheckHeal((int)jsonObject.GetField(RESULTDATA).n);
	}
}
