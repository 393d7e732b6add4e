/*
 * Open fills the window and plays a sound, and the close button destroys the object and then calls
 * the stored callback. Start hides or shows the window only when Open has not already run, so an
 * Open on the frame of creation is not undone.
 */
using UnityEngine;

//ステージクリア演出: ステージ名・NPC画像・獲得クリスタルを見せ、タップで閉じる
public class StageClearEvent : MonoBehaviour
{
	public delegate void OnCompleteDelegate();

	//trueなら生成されただけで窓を開く。falseなら Open を待つ
	public bool isAutoOpen = true;

	[SerializeField]
	private GameObject m_window;
	[SerializeField]
	private SysFontText m_stageName;
	[SerializeField]
	private SysFontText m_crystalText;
	[SerializeField]
	private GameObject m_npc;

	private OnCompleteDelegate m_onComplete;
	private bool m_isOpen;

	void Start()
	{
		if (!m_isOpen)
		{
			m_window.SetActive(isAutoOpen);
		}
	}

	public void Open(int stageIndex, Texture2D[] npcTextures, int crystal, OnCompleteDelegate onComplete)
	{
		m_onComplete = onComplete;
		m_isOpen = true;
		m_window.SetActive(true);

		StageData[] stages = EL_Singleton<GameManager>.GetInstance().GetStageDataList();
		// An unknown index or a missing stage list leaves the name empty.
		m_stageName.Text = (stages != null && stageIndex >= 0 && stageIndex < stages.Length) ? stages[stageIndex].name : "";
		//画像の取得に失敗したときは null か空
		bool hasNpc = npcTextures != null && npcTextures.Length > 0 && npcTextures[0] != null;
		m_npc.SetActive(hasNpc);
		if (hasNpc)
		{
			m_npc.renderer.material.mainTexture = npcTextures[0];
		}
		// Zero or fewer crystals hides the count, though its text is still set.
		m_crystalText.gameObject.SetActive(crystal > 0);
		m_crystalText.Text = crystal.ToString();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Good);
	}

	private void OnPressedClose(EX2D_Button button)
	{
		if (!m_isOpen)
		{
			return;
		}
		m_isOpen = false;
		Destroy(gameObject);
		if (m_onComplete != null)
		{
			m_onComplete();
		}
	}
}
