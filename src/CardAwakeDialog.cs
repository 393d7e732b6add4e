/*
 * A popup that lists a card's awakening skills. It attaches itself under the GUI manager, and Open
 * grows the window and creates one item per skill, stacked downward. Open then sizes the border
 * sprite and moves the OK button and title to the window's edges. OK shrinks the window, then
 * calls the close callback and destroys the dialog.
 */
using System;
using UnityEngine;

public class CardAwakeDialog : MonoBehaviour
{
    private const float itemHeight = 65.12f;
    private const float itemSpace = 0.0f;

    [SerializeField]
    private GameObject window;
    [SerializeField]
    private exSpriteBorder windowSprite;
    [SerializeField]
    private GameObject okButtonObj;
    [SerializeField]
    private GameObject awakeTitleObj;
    [SerializeField]
    private SysFontText titleText;

    [SerializeField]
    private CardAwakeItem itemPrefab;

    private Action _closeCallback;

    private void Awake () 
    {
        transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
        transform.localPosition = new Vector3(0.0f, 0.0f, -450.0f);

        // Starts flat on y so the scale tween in Open makes the window grow open.
        window.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
	}

    public void Open(string name, SkillData[] awakeSkills, int awakeSkillLevel, Action closeCallback)
    {
        _closeCallback = closeCallback;
        iTween.ScaleTo(window,
                    iTween.Hash("y", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f)
                    );

        float awakeItemsSpace = (awakeSkills.Length - 1) * itemSpace;
        // Items are centred around y = 0: with 4 skills, 4 × 65.12 / 2 − 27 = 103.24, and the
        // window height is 206.48 + 170 + 60 = 436.48.
        float itemTopPosition = (awakeSkills.Length * itemHeight + awakeItemsSpace) / 2.0f - 27.0f;

        float windowHeight = itemTopPosition * 2.0f + 170.0f;
        // Lists with fewer than 10 items get 60 extra units of height.
        if (awakeSkills.Length < 10)
        {
            windowHeight += 60.0f;
        }

        for ( int i = 0; i < awakeSkills.Length; i++ )
        {
            // The first awakeSkillLevel skills are shown as on and the rest as off.
            bool isOn = (i < awakeSkillLevel);
            SkillData awakeSkill = awakeSkills[i];

            CardAwakeItem item = (CardAwakeItem)Instantiate(itemPrefab);
            item.SetItem(awakeSkill, isOn);
            item.transform.parent = window.transform;
            item.transform.localPosition = new Vector3(0.0f, itemTopPosition, -5.0f);
            item.transform.localScale = Vector3.one * 0.88f;

            itemTopPosition -= itemHeight;
        }

        windowSprite.height = windowHeight;
        windowSprite.Commit();

        Vector3 pos = okButtonObj.transform.localPosition;
        // The OK button sits on the bottom edge and the title 50 units below the top edge.
        pos.y = -windowHeight / 2.0f;
        okButtonObj.transform.localPosition = pos;

        pos = awakeTitleObj.transform.localPosition;
        pos.y = windowHeight / 2.0f - 50.0f;
        awakeTitleObj.transform.localPosition = pos;

        titleText.Text = name;
    }

    private void OnOKButtonPressed()
    {
        Close();
    }

    private void Close()
    {
        iTween.ScaleTo(window,
                       iTween.Hash("scale", Vector3.zero, "islocal", true,
                                   "time", 0.2f,
                                   "oncomplete", "OnCloseComplete",
                                   "oncompletetarget", this.gameObject)
                        );
    }

    private void OnCloseComplete()
    {
        // Runs only after the shrink tween finishes, and before the dialog is destroyed.
        if (_closeCallback != null)
        {
            _closeCallback();
        }

        Destroy(gameObject);
    }
}
