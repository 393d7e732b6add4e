/// <summary>
/// Reuses BattleLogSendAction unchanged, except that logs are posted to battlelog/dungeon.
/// </summary>
public class EventDungeonLogSendAction : BattleLogSendAction
{
	public EventDungeonLogSendAction()
	{
		// nop
	}

	public override void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/battlelog/dungeon";
		
		openConnection();
	}

}
