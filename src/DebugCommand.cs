/// <summary>
/// Debug command of the raid socket; RaidWebSocket only declares a field of it.
/// </summary>
public class DebugCommand
{
}
