/*
 * Shows a server's name and status words in a scroll-list row and keeps the ServerListData it was
 * given. OnPressed hands that data to the callback stored by SetData.
 */
using UnityEngine;

public class ServerListItem : ScrollListItem
{
    [SerializeField] private SysFontText nameText;
    [SerializeField] private SysFontText statusText;
    [SerializeField] private SysFontText idText;
    [SerializeField] private SysFontText uriText;

    public delegate void OnPressedServerDelegate(ServerListData serverListData);

    private OnPressedServerDelegate _del;
    private ServerListData _serverData;

    public void SetData(ServerListData serverData, OnPressedServerDelegate del)
    {
        _serverData = serverData;
        _del = del;

        nameText.Text         = serverData.name;
        statusText.Text       = serverData.statusWords;
    }

    public void OnPressed()
    {
        // SetData must run first; until then _del is null and invoking it throws.
        _del(_serverData);
    }

    public ServerListData GetServerListData()
    {
        return _serverData;
    }
}
