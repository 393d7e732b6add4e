/*
 * Fills the result screen from GameManager's PvN event result data and banner. The rank line adds
 * the climb, so rank 12 with upRank 3 reads "12 (+3)", and an upRank of 0 or less shows the rank
 * alone. OK goes back to the guild main scene.
 */
using UnityEngine;

//PvN後のギルドイベントリザルト: 獲得pt・累計pt・順位を見せ、OKで試練の部屋へ戻る
public class GuildEventResult : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_titleText;
	[SerializeField]
	private SysFontText m_pointText;
	[SerializeField]
	private SysFontText m_totalPointText;
	[SerializeField]
	private SysFontText m_rankText;
	[SerializeField]
	private SysFontText m_endDateText;
	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private EX2D_Button m_okButton;

	public void Initialize()
	{
		PvnEvResultData data = EL_Singleton<GameManager>.GetInstance().GetPvnResultData();
		m_titleText.Text = data.title;
		m_pointText.Text = data.pt.ToString();
		m_totalPointText.Text = data.totalPt.ToString();
		//upRank は順位の上がった数
		m_rankText.Text = data.rank + (data.upRank > 0 ? " (+" + data.upRank + ")" : "");
		m_endDateText.Text = data.endDate;

		Texture2D banner = EL_Singleton<GameManager>.GetInstance().GetPvnEvBanner();
		m_banner.SetActive(banner != null);
		if (banner != null)
		{
			m_banner.renderer.material.mainTexture = banner;
		}
		m_okButton.ButtonEnable = true;
	}

	private void OnPressedOK(EX2D_Button button)
	{
		// The button is disabled on the first press so that the scene change is asked for once;
		// Initialize enables it again.
		button.ButtonEnable = false;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
	}
}
