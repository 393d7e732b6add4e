/*
 * Displays one history row, showing its banner texture, rank digits, score and period text, and
 * moves itself sideways by a fixed 1000 units to park off screen.
 */
using UnityEngine;
using System;

public class GuildEventRankHistoryObj : MonoBehaviour
{
	[SerializeField] private GameObject m_banner;
	[SerializeField] private GuildEventRankCtrl m_rank;
    [SerializeField] private exSpriteFont m_score;
    [SerializeField] private SysFontText m_period;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

    public void setData(Texture2D banner, string date, int score, int rank)
    {
        m_banner.renderer.material.mainTexture = banner;
        // Right alignment keeps the ones digit fixed, so a rank with fewer digits than before
        // needs no repositioning.
        m_rank.setValue(rank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f);
        m_score.text = score.ToString();
        m_period.Text = date.ToString();
    }

    public void setPosLR(bool isRight)
    {
        // A relative move: true adds 1000 to x and false subtracts 1000, so repeated calls add up.
        int i = Convert.ToInt32(isRight) * 2 - 1;
        this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x + i * 1000.0f, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
    }
}
