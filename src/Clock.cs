/*
 * Turns three hand objects to show the local system time, once when Initialize is called and again
 * every frame from Update, by rotating each hand about its local Z axis.
 */
using UnityEngine;

public class Clock : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_hourHand;
	[SerializeField]
	private GameObject m_minuteHand;
	[SerializeField]
	private GameObject m_secondHand;
	
	public void Initialize()
	{
		// 今の時刻に針を合わせましょ
		UpdateClockHand();
	}
	
	void Update () 
	{
		UpdateClockHand();
	}
	
	private void UpdateClockHand()
	{
		System.DateTime date = System.DateTime.Now;
		int hours = date.Hour;
		int minites = date.Minute;
		int seconds = date.Second;
		
		// 単純に回すと12時刻みの短針の回転ができないので気持ちだけ補正を加えます
		float hourAng = ((hours % 12) * -30.0f) + ((minites % 60) * -0.5f);
		// Minutes and seconds each step 6 degrees, so 30 minutes gives -180; with the hour term,
		// 3:30 puts the hour hand at -90 + -15 = -105 degrees. The second hand jumps once per
		// second.
		float minuteAng = (minites% 60) * -6.0f;
		float secondAng = (seconds % 60) * -6.0f;
		
		// Z軸を中心に回します
		m_hourHand.transform.localRotation = Quaternion.AngleAxis( hourAng, new Vector3( 0, 0, 1 ) );
		m_minuteHand.transform.localRotation = Quaternion.AngleAxis( minuteAng, new Vector3( 0, 0, 1 ) );
		m_secondHand.transform.localRotation = Quaternion.AngleAxis( secondAng, new Vector3( 0, 0, 1 ) );
	}
}
