/*
 * Rows sit one item height apart below a root object, and the scroll position is the root's
 * vertical offset from where the first Setup found it. Setup returns the root to that top and
 * squashes it to zero height, and OpenList tweens it back to full height. SetupSwipeRange limits
 * the offset to how far the rows overflow the view, and GetScrolledLength reads that offset back.
 */
using System.Collections.Generic;
using UnityEngine;

//縦スクロールのリスト: 行(ScrollListItem)を m_scrollListRoot の下に並べ、その根を動かしてスクロールする
public class ScrollList : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_scrollListRoot;
	[SerializeField]
	protected GameObject m_scrollBarRoot;
	//行の間隔と、見えている高さ
	[SerializeField]
	protected float m_itemHeight = 130.0f;
	[SerializeField]
	protected float m_viewHeight = 600.0f;

	protected List<ScrollListItem> m_scrollObjList = new List<ScrollListItem>();

	//根の元の位置(最初のSetupで覚える)と、スクロールできる長さ
	private Vector3 m_basePos;
	private bool m_hasBasePos;
	private float m_scrollRange;

	//前の行を捨てる
	public void Initialize()
	{
		foreach (ScrollListItem item in m_scrollObjList) {
			if (item != null) Destroy(item.gameObject);
		}
		m_scrollObjList.Clear();
		m_scrollRange = 0.0f;
	}

	//タイトルのサーバー選択は開くたびに行を作り直す
	public void InitializeForServerSelector()
	{
		Initialize();
	}

	//根を元の位置(一番上)に戻し、開くまで閉じておく
	public void Setup()
	{
		if (!m_hasBasePos) {
			// Recorded once, so later Setups return to the same top even after scrolling.
			m_basePos = m_scrollListRoot.transform.localPosition;
			m_hasBasePos = true;
		}
		m_scrollListRoot.transform.localPosition = m_basePos;
		Vector3 scale = m_scrollListRoot.transform.localScale;
		m_scrollListRoot.transform.localScale = new Vector3(scale.x, 0.0f, scale.z);
		m_scrollBarRoot.SetActive(false);
	}

	//index番目の行を根の下の位置に置く
	public void FixScrollItemPosition(GameObject item, int index)
	{
		item.name = "Item" + index;
		item.transform.parent = m_scrollListRoot.transform;
		// Index 2 with the default height of 130 gives y = -260, so rows run downward from the
		// root.
		item.transform.localPosition = new Vector3(0.0f, -m_itemHeight * index, 0.0f);
		item.transform.localScale = Vector3.one;
	}

	//行の数からスクロールできる長さを決め、今の位置をその中に収める
	public void SetupSwipeRange()
	{
		// 10 rows give 1300 - 600 = 700 of range, while 4 rows give a negative value that is
		// raised to 0, so the list cannot scroll.
		m_scrollRange = Mathf.Max(0.0f, m_itemHeight * m_scrollObjList.Count - m_viewHeight);
		Vector3 pos = m_scrollListRoot.transform.localPosition;
		pos.y = m_basePos.y + Mathf.Clamp(pos.y - m_basePos.y, 0.0f, m_scrollRange);
		m_scrollListRoot.transform.localPosition = pos;
	}

	public float GetScrolledLength()
	{
		return m_scrollListRoot.transform.localPosition.y - m_basePos.y;
	}

	//time秒で縦に開く
	public void OpenList(float time)
	{
		iTween.ScaleTo(m_scrollListRoot, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		m_scrollBarRoot.SetActive(true);
	}
}
