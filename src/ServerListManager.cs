/*
 * Fills a scroll list with one row per server from a prefab and wires each row's press to a
 * callback that accepts only the first press after each SetServerListData. iTween slides the rows
 * out and back. The helper-row methods share currentHelperY: CloseList with a target saves the
 * chosen row's y, and Reposition sends it back there. A dialog counter decides when the GUI camera
 * returns to overlayCamera.
 */
using UnityEngine;

public class ServerListManager : ScrollList
{
    [SerializeField] private ScrollListItem listItemPrefab;
    [SerializeField] private Camera overlayCamera;

    public delegate void OnServerListPressedDelegate(ServerListData serverListData);

    private OnServerListPressedDelegate _pressedDelegate;
    private Texture2D   _midTexture;
    private Texture2D   _bigTexture;
    private float currentHelperY;

    
    private int dialogCount = 0;
	public ServerListData currentData;
	bool isSelected=false;
    /// <summary>
    /// isSelected is reset here, so each new list accepts one fresh press. _pressedDelegate is
    /// stored after the rows are built, which works because the row callbacks read it only when
    /// pressed.
    /// </summary>
    public void SetServerListData(ServerListData[] serverListData, OnServerListPressedDelegate pressedDelegate)
    {
		isSelected=false;
        for (int i = 0; i < serverListData.Length; i++)
        {
            ScrollListItem scrollListItem = (ScrollListItem)Instantiate(listItemPrefab);
            FixScrollItemPosition(scrollListItem.gameObject, i);
            SetListItem(scrollListItem, serverListData[i]);
            m_scrollObjList.Add(scrollListItem);
        }

        SetupSwipeRange();
        _pressedDelegate = pressedDelegate;
    }

    private void SetListItem(ScrollListItem item, ServerListData data)
    {
        ServerListItem serverListItem = item as ServerListItem;
        if (serverListItem != null)
        {
            serverListItem.SetData(data, (ServerListData serverData) =>
            {
				// Later presses are ignored until the list is rebuilt, so the callback fires once
				// and currentData keeps the first choice.
				if(!isSelected)
				{

				
					isSelected=true;
                	currentData = serverData;
                	_pressedDelegate(serverData);}
            });
        }
    }

    public void CloseScaleAnimation()
    {
        // Collapses the list root's y scale to 0 over 0.15 seconds and hides the scroll bar.
        iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y", 0, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad));
        m_scrollBarRoot.gameObject.SetActive(false);
    }

    public void OpenList()
    {
        gameObject.SetActive(true);
    }
    
    public void CloseList(float time)
    {
        for (int i = 0; i < m_scrollObjList.Count; i++)
        {
            iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 600.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
        }
        m_scrollBarRoot.gameObject.SetActive(false);
    }

    public void CloseList(float time, int targetUserId, float targetY, bool isGuildEvent)
    {
        // targetY is reduced by GetScrolledLength() before use. Only in a guild event does the
        // matching row move vertically to targetY, with its current y saved in currentHelperY
        // first; every other row slides out to local x 600.
        targetY -= GetScrolledLength();
        for (int i = 0; i< m_scrollObjList.Count; ++i)
        {
            HelperListItem helperListItem = (HelperListItem)m_scrollObjList[i];
            if (isGuildEvent && (helperListItem.GetHelperData().status.userId == targetUserId))
            {
                currentHelperY = m_scrollObjList[i].transform.localPosition.y;

                iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("y", targetY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
            }
            else
            {
                iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 600.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
             
            }
        }
        m_scrollBarRoot.gameObject.SetActive(false);
    }

    public void HiddenItem(float time, int targetUserId)
    {
        foreach (ScrollListItem scrollListItem in m_scrollObjList)
        {
            HelperListItem helperListItem = (HelperListItem)scrollListItem;
            if (helperListItem.GetHelperData().status.userId == targetUserId)
            {
                iTween.MoveTo(helperListItem.gameObject, iTween.Hash("x", 600.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
                break;
            }
        }
    }

    public void Reposition(float time, int selectedUserId, bool isGuildEvent)
    {
        for (int i = 0; i < m_scrollObjList.Count; ++i)
        {
            HelperListItem helperListItem = (HelperListItem)m_scrollObjList[i];
            // The matching row returns to the y saved by CloseList. currentHelperY holds one
            // value, so this restores only the last row moved there. Every other row slides back
            // to local x 0.
            if (isGuildEvent && (helperListItem.GetHelperData().status.userId == selectedUserId))
            {
                iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("y", currentHelperY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
            }
            else
            {
                iTween.MoveTo(m_scrollObjList[i].gameObject, iTween.Hash("x", 0.0f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
            }
        }
        m_scrollBarRoot.gameObject.SetActive(true);
    }
    
    private void OnOpenDialog()
    {
        EL_Singleton<EX2D_GUIController>.GetInstance().ResetGUICamera();
        ++dialogCount;
    }

    private void OnCloseDialog()
    {
        // Each close balances an open. After two opens and one close, the count is 1 and the
        // camera stays reset. The second close reaches 0 and restores overlayCamera. Extra closes
        // are clamped back to 0.
        --dialogCount;
        if (dialogCount <= 0)
        {
            dialogCount = 0;
            EL_Singleton<EX2D_GUIController>.GetInstance().SetGUICamera(overlayCamera);
        }
    }
}
