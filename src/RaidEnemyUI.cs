/*
 * Updates the raid enemy's HUD: the attribute icon and a 0–99 countdown drawn with one or two
 * digit sprites. It also sets the HP and stun gauges, drawn by horizontal scale, and a penalty
 * popup tweened with iTween. StartPenaltyAnimation and EndPenaltyAnimation work as a pair, and
 * isPenaltyAnimating decides whether the timer's scale is restored.
 */
using System.Globalization;
using UnityEngine;

public class RaidEnemyUI : MonoBehaviour
{
	[SerializeField]
	private exSprite attrFSprite;

	[SerializeField]
	private exSprite attrTSprite;

	[SerializeField]
	private exSprite attrWSprite;

	[SerializeField]
	private exSprite digitSprite;

	[SerializeField]
	private exSprite doubleDigit1Sprite;

	[SerializeField]
	private exSprite doubleDigit10Sprite;

	[SerializeField]
	private exSprite hpGauge;

	[SerializeField]
	private GameObject timer;

	[SerializeField]
	private exSprite stunGauge;

	[SerializeField]
	private exSpriteFont penaltyText;

	/// <summary>
	/// True between StartPenaltyAnimation and EndPenaltyAnimation; it guards the timer scale-back.
	/// </summary>
	private bool isPenaltyAnimating;

	/// <summary>
	/// Hides every timer digit until SetTimer runs and collapses the stun gauge to zero width.
	/// </summary>
	private void Start()
	{
		this.digitSprite.gameObject.SetActive(false);
		this.doubleDigit1Sprite.gameObject.SetActive(false);
		this.doubleDigit10Sprite.gameObject.SetActive(false);
		this.stunGauge.scale = new Vector2(0f, 1f);
		this.stunGauge.Commit();
	}

	/// <summary>
	/// 0 and any unknown value show the F icon, 1 shows W and 2 shows T.
	/// </summary>
	public void SetAttr(int attr)
	{
		switch (attr)
		{
		case 0:
		default:
			this.attrFSprite.gameObject.SetActive(true);
			this.attrTSprite.gameObject.SetActive(false);
			this.attrWSprite.gameObject.SetActive(false);
			break;
		case 1:
			this.attrFSprite.gameObject.SetActive(false);
			this.attrTSprite.gameObject.SetActive(false);
			this.attrWSprite.gameObject.SetActive(true);
			break;
		case 2:
			this.attrFSprite.gameObject.SetActive(false);
			this.attrTSprite.gameObject.SetActive(true);
			this.attrWSprite.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Clamps the value to 0..99, then uses one sprite for 0–9 or two for 10–99. For example, 47
	/// puts gd_font_4 on the tens sprite and gd_font_7 on the ones sprite; 150 becomes 99, and -3
	/// shows gd_font_0.
	/// </summary>
	public void SetTimer(int time)
	{
		if (time > 99)
		{
			time = 99;
		}
		else if (time < 0)
		{
			time = 0;
		}
		if (time >= 10)
		{
			this.digitSprite.gameObject.SetActive(false);
			this.doubleDigit1Sprite.gameObject.SetActive(true);
			this.doubleDigit10Sprite.gameObject.SetActive(true);
			// Both digits look up frames in the ones sprite's atlas, so the two sprites are
			// expected to share it.
			exAtlas atlas = this.doubleDigit1Sprite.atlas;
			int index = atlas.GetIndexByName("gd_font_" + (time / 10).ToString(CultureInfo.InvariantCulture));
			this.doubleDigit10Sprite.SetSprite(atlas, index, false);
			this.doubleDigit10Sprite.Commit();
			index = atlas.GetIndexByName("gd_font_" + (time % 10).ToString(CultureInfo.InvariantCulture));
			this.doubleDigit1Sprite.SetSprite(atlas, index, false);
			this.doubleDigit1Sprite.Commit();
		}
		else
		{
			this.digitSprite.gameObject.SetActive(true);
			this.doubleDigit1Sprite.gameObject.SetActive(false);
			this.doubleDigit10Sprite.gameObject.SetActive(false);
			exAtlas atlas2 = this.digitSprite.atlas;
			int index2 = atlas2.GetIndexByName("gd_font_" + time.ToString(CultureInfo.InvariantCulture));
			this.digitSprite.SetSprite(atlas2, index2, false);
			this.digitSprite.Commit();
		}
	}

	public void SetHpGauge(float hpRatio)
	{
		// The ratio becomes the x scale, so 0.5 draws the gauge at half width; the value is not
		// clamped.
		this.hpGauge.scale = new Vector2(hpRatio, 1f);
		this.hpGauge.Commit();
	}

	public void SetStunGauge(float stunRatio)
	{
		this.stunGauge.scale = new Vector2(stunRatio, 1f);
		this.stunGauge.Commit();
	}

	public void SetPenaltyTime(int penalty)
	{
		this.penaltyText.text = "-" + penalty.ToString();
	}

	/// <summary>
	/// Over 0.2 s, doubles the timer's local scale and slides the penalty text up to local y 35.
	/// </summary>
	public void StartPenaltyAnimation()
	{
		iTween.ScaleTo(this.timer, iTween.Hash(new object[]
		{
			"x",
			2,
			"y",
			2,
			"time",
			0.2f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutQuad
		}));
		this.penaltyText.gameObject.SetActive(true);
		iTween.MoveTo(this.penaltyText.gameObject, iTween.Hash(new object[]
		{
			"y",
			35,
			"time",
			0.2f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutQuad
		}));
		this.isPenaltyAnimating = true;
	}

	/// <summary>
	/// The text always slides back to y 0 and is hidden when the tween completes. The timer is
	/// scaled back only if a start was recorded.
	/// </summary>
	public void EndPenaltyAnimation()
	{
		if (this.isPenaltyAnimating)
		{
			iTween.ScaleTo(this.timer, iTween.Hash(new object[]
			{
				"x",
				1,
				"y",
				1,
				"time",
				0.2f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeInOutQuad
			}));
		}
		iTween.MoveTo(this.penaltyText.gameObject, iTween.Hash(new object[]
		{
			"y",
			0,
			"time",
			0.2f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeInOutQuad,
			"oncomplete",
			"OnEndPenaltyAnimation",
			"oncompletetarget",
			base.gameObject
		}));
		this.isPenaltyAnimating = false;
	}

	private void OnEndPenaltyAnimation()
	{
		this.penaltyText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Angry mode swaps the HP gauge frame to enemy_hpgauge_r; otherwise it uses enemy_hpgauge.
	/// </summary>
	public void SetAngryMode(bool isAngry)
	{
		if (isAngry)
		{
			exAtlas atlas = this.hpGauge.atlas;
			int index = atlas.GetIndexByName("enemy_hpgauge_r");
			this.hpGauge.SetSprite(atlas, index, false);
			this.hpGauge.Commit();
		}
		else
		{
			exAtlas atlas2 = this.hpGauge.atlas;
			int index2 = atlas2.GetIndexByName("enemy_hpgauge");
			this.hpGauge.SetSprite(atlas2, index2, false);
			this.hpGauge.Commit();
		}
	}
}
