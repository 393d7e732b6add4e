/*
 * Stacks raid shout balloons. Each Add creates a balloon, pushes the older ones up and restacks
 * their depth, and destroys the oldest once more than five are shown. A balloon also removes
 * itself from the list when it closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidShoutCtrl : MonoBehaviour
{
    private readonly int ShoutObjMax = 5;

    private List<RaidShoutObj> m_shoutObjList = new List<RaidShoutObj>();

    public void Add(int no, int index)
    {
        addShout(no, index);
    }

    private void addShout(int no, int index)
    {
        RaidShoutObj obj = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidShout"))).GetComponent<RaidShoutObj>();
        obj.gameObject.transform.parent = this.transform;
        // The new balloon gets z -100 - 4 × count. For example, with two already shown it sits at
        // -108, and the older two are reset to -100 and -104.
        obj.gameObject.transform.localPosition = new Vector3(0f, 0f, -100f - m_shoutObjList.Count * 4f);

        string key = string.Format("EV_RAID_SHOUT_{0:D2}", index);
        // Odd numbers go on the right, even numbers on the left; index picks the EV_RAID_SHOUT_
        // text key, for example index 3 gives EV_RAID_SHOUT_03.
        obj.Initialize(!(no % 2 == 1), no, GameString.GetString(key), delegate
        {
            m_shoutObjList.Remove(obj);
            GameObject.Destroy(obj.gameObject);
        });

        int i = 0;
        foreach (RaidShoutObj shoutObj in m_shoutObjList)
        {
            shoutObj.MoveUp();
            shoutObj.gameObject.transform.localPosition = new Vector3(shoutObj.gameObject.transform.localPosition.x, shoutObj.gameObject.transform.localPosition.y, -100f - i * 4f);
            i++;
        }

        m_shoutObjList.Add(obj);

        // リストの上限越え
        if (m_shoutObjList.Count > ShoutObjMax)
        {
            RaidShoutObj shoutObj = m_shoutObjList[0];
            m_shoutObjList.Remove(shoutObj);
            GameObject.Destroy(shoutObj.gameObject);
        }
    }
}
