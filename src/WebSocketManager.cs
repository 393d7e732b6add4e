/// <summary>
/// WebSocketManager
/// 接続に関する処理を行う
/// </summary>
public class WebSocketManager : EL_Singleton<WebSocketManager>
{
    protected override void Initialize()
    {
    }
}
