/*
 * Draws an integer as a row of digit sprites, one child object per digit, all instantiated from
 * one prefab. m_valueList keeps the sprites least-significant digit first, so index 0 is the ones
 * place, and getPosition turns that index into an x offset for right, centre or left alignment.
 * initialize builds the row once. setValue and setValueEx grow or shrink the list to the new
 * length, reuse the sprites that remain and reset their frames, and ReplacePos lays every sprite
 * out again for the current count.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;

public class GuildEventRankCtrl : MonoBehaviour
{
    public enum Align
    {
        ALIGN_RIGHT,
        ALIGN_CENTER,
        ALIGN_LEFT
    };

    private ArrayList m_valueList = new ArrayList();

	// Use this for initialization
	void Start ()
	{
	}

    public void initialize(int val, Align align = Align.ALIGN_RIGHT, float scale = 1.0f)
    {
        // Zero or a negative value gives no digits, so nothing is created here; setValue instead
        // treats 0 as one digit and shows a single zero sprite.
        int digit = (val <= 0) ? 0 : val.ToString().Length;
        for (int i = 0; i < digit; i++)
        {
            GameObject obj;

            // Digits are taken from the low end: 305 yields 5, 0 and then 3, at indices 0, 1 and
            // 2.
            int number = val % 10;
            obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
            obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", number);
            obj.transform.parent = transform;
            obj.transform.localPosition = new Vector3(getPosition(align, i, digit, scale), 0.0f, 0.0f);
            obj.transform.localScale = new Vector3(scale, scale, 1.0f);
            m_valueList.Add(obj);
            val /= 10;
        }
    }
    public void setValue(int val, Align align = Align.ALIGN_RIGHT, float scale = 1.0f)
    {
        int valueDigit = val.ToString().Length;
        if (m_valueList.Count < valueDigit)
        {
            for (int i = m_valueList.Count; i < valueDigit; i++)
            {
                GameObject obj;
                obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
                obj.transform.parent = transform;
                // Only newly added sprites are placed. Existing sprites keep positions computed
                // for the old digit count, so call ReplacePos after a length change when using
                // centre or left alignment.
                obj.transform.localPosition = new Vector3(getPosition(align, i, valueDigit, scale), 0.0f, 0.0f);
                obj.transform.localScale = new Vector3(scale, scale, 1.0f);
                m_valueList.Add(obj);
            }
        }
        else if (m_valueList.Count > valueDigit)
        {
            for (int i = m_valueList.Count - 1; i >= valueDigit; i--)
            {
                GameObject obj = (GameObject)m_valueList[i];
                Destroy(obj);
            }
            // Removing the tail drops the highest-place sprites, whose objects the loop above has
            // already destroyed.
            m_valueList.RemoveRange(valueDigit, m_valueList.Count - valueDigit);
        }
        
        for (int i = 0; i < valueDigit; i++)
        {
            int number = val % 10;
            GameObject obj = (GameObject)m_valueList[i];
            obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", number);
            val /= 10;
        }
    }
	
	/// <summary>
	/// The body matches setValue; only the default alignment differs, centre here instead of right.
	/// </summary>
	public void setValueEx(int val, [ Optional, DefaultParameterValue(Align.ALIGN_CENTER) ] Align align, float scale = 1.0f)
    {
        int valueDigit = val.ToString().Length;
        if (m_valueList.Count < valueDigit)
        {
            for (int i = m_valueList.Count; i < valueDigit; i++)
            {
                GameObject obj;
                obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
                obj.transform.parent = transform;
                obj.transform.localPosition = new Vector3(getPosition(align, i, valueDigit, scale), 0.0f, 0.0f);
                obj.transform.localScale = new Vector3(scale, scale, 1.0f);
                m_valueList.Add(obj);
            }
        }
        else if (m_valueList.Count > valueDigit)
        {
            for (int i = m_valueList.Count - 1; i >= valueDigit; i--)
            {
                GameObject obj = (GameObject)m_valueList[i];
                Destroy(obj);
            }
            m_valueList.RemoveRange(valueDigit, m_valueList.Count - valueDigit);
        }
        
        for (int i = 0; i < valueDigit; i++)
        {
            int number = val % 10;
            GameObject obj = (GameObject)m_valueList[i];
            obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", number);
            val /= 10;
        }
    }

    /// <summary>
    /// The list's own count is used as the digit total, so the layout matches whatever length the
    /// last setValue or setValueEx left.
    /// </summary>
    public void ReplacePos(Align align, float scale)
    {
        for (int i = 0; i < m_valueList.Count; i++)
        {
            GameObject obj = (GameObject)m_valueList[i];
            obj.transform.localPosition = new Vector3(getPosition(align, i, m_valueList.Count, scale), 0.0f, 0.0f);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {

	}

    private float getPosition(Align align, int pos, int digit, float scale)
    {
        float position = 0.0f;

        switch (align)
        {
            case Align.ALIGN_RIGHT:
                // The ones digit sits at x 0, and each higher place sits a further 80 units to the
                // left, times scale.
                position = pos * -80.0f * scale;
                break;
            case Align.ALIGN_CENTER:
                // Centres the row on x 0: three digits at scale 1 put indices 0, 1 and 2 at 80, 0
                // and -80.
                position = pos * -80.0f * scale + (digit - 1) * 40 * scale;
                break;
            case Align.ALIGN_LEFT:
                // The highest place sits at x 0 and lower places run to the right: three digits
                // give 160, 80 and 0 for indices 0, 1 and 2.
                position = (digit - 1 - pos) * 80.0f * scale;
                break;
        }

        return position;
    }
}
