/*
 * Shows one row of a guild event list, filled either from dungeon data with a start countdown or
 * from quest data with cost and rank. Either Open overload stores the row index and a callback,
 * and OnPressedBG hands that index back to the callback. For a dungeon that has not started, Open
 * disables the background collider and sets the lock flag. Update then counts the stored seconds
 * down once per second, and at zero it re-enables the collider and shows the limit-time text.
 */
using UnityEngine;
using System;

public class GuildEventQuestList : MonoBehaviour
{
	[SerializeField] private SysFontText text_name;
	[SerializeField] private SysFontText text_date;
	[SerializeField] private SysFontText text_cost;
	[SerializeField] private SysFontText text_rank;
	[SerializeField] private SysFontText m_eventText;
	[SerializeField] private EX2D_Button obj_button_bg;

    public delegate void OnCloseCompleteDelegate(int result);

    int index;
    OnCloseCompleteDelegate onCloseCompleteDelegate = null;
    bool back_lock = false;
    int dis_time = 0;
    String left_text;
    float delta_time;
    public String lock_text;
    public int GetIndex() {
        return index;
    }
	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        // A tick runs only after at least one second has passed since the last tick, so each tick
        // removes exactly one second however many frames pass.
        if (back_lock && (Time.time > delta_time + 1.0f))
        {
            delta_time = Time.time;
            dis_time--;
            // Example: dis_time 3725 becomes 3724 after the decrement, giving hour 1, minute 2,
            // second 4 and total_minute 62, so hours are folded into the minute count shown.
            int hour = Convert.ToInt32((dis_time / 3600));
            int minute = Convert.ToInt32((dis_time - (hour * 3600)) / 60);
            int second = dis_time - (hour * 3600) - (minute * 60);
            int total_minute = hour * 60 + minute;
            text_date.Text = total_minute + "分" + second + "秒后开启";
            // This check comes after the text is written, so the final tick replaces the countdown
            // with the limit-time text.
            if (dis_time <= 0)
            {
                obj_button_bg.gameObject.collider.enabled = true;
                text_date.Text = left_text;
                back_lock = false;
            }
        }
	}

    public void Open(int _index, DungeonData _dungeon_data, OnCloseCompleteDelegate handle)
    {
        this.index = _index;
        onCloseCompleteDelegate = handle;
		
        text_name.Text = _dungeon_data.title;
        // startDate is read as the number of seconds until the row unlocks; zero or less opens the
        // row at once.
        dis_time = Convert.ToInt32(_dungeon_data.startDate);
        left_text = _dungeon_data.limitTimeInfo;
        if(dis_time > 0)
        {
            back_lock = true;
            obj_button_bg.gameObject.collider.enabled = false;
        }
        else
        {
            back_lock = false;
            obj_button_bg.gameObject.collider.enabled = true;
            text_date.Text = _dungeon_data.limitTimeInfo;
        }
        text_cost.gameObject.SetActive(false);
        text_rank.gameObject.SetActive(false);
		
		SetEventText(string.Empty, new Color(255, 255, 255));
    }

    /// <summary>
    /// Quest rows hide the date text and leave the collider as it is, so they have no countdown.
    /// </summary>
    public void Open(int _index, QuestData _quest_data, OnCloseCompleteDelegate handle)
    {
        this.index = _index;
        onCloseCompleteDelegate = handle;

        text_name.Text = _quest_data.title;
        text_date.gameObject.SetActive(false);
        text_cost.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), _quest_data.requiredAction);
        text_rank.Text = _quest_data.pvnRatingInfo;
		
		SetEventText(_quest_data.eventStr, new Color(_quest_data.eventCol_r, _quest_data.eventCol_g, _quest_data.eventCol_b));
    }
	
	void SetEventText(string text, Color col)
	{
		// Null or empty text only hides the label and leaves its previous text and colour in
		// place.
		if (string.IsNullOrEmpty(text))
		{
			m_eventText.gameObject.SetActive(false);
		}
		else
		{
			m_eventText.gameObject.SetActive(true);
			m_eventText.Text = text;
			m_eventText.FontColor = col;
		}
	}

    public void OnPressedBG(EX2D_Button button)
    {
        if (null != onCloseCompleteDelegate)
        {
            onCloseCompleteDelegate(index);
        }
    }

    public void SetButtonEnable(bool flag)
    {
        obj_button_bg.ButtonEnable = flag;
    }
}
