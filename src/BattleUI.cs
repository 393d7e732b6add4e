/*
 * Battle HUD script for the combo counter and the answer-skill logo. Start picks the counter's
 * resting position from the attribute-icon setting and hides the counter 100 units above it.
 * Update reads QuestManager.comboNum every frame, slides the counter in once the combo exceeds 1,
 * refreshes the digit sprites and hides the counter again at 1 or less. PlayAnswerSkill plays the
 * logo's IN or OUT animation, and for OUT a coroutine deactivates the logo after a delay.
 */
using UnityEngine;
using System.Collections;

public class BattleUI : MonoBehaviour
{
    /// <summary>
    /// The two resting positions differ only in x. L is used when the attribute icon is shown
    /// (config value 0), R when it is hidden.
    /// </summary>
    public static readonly Vector3 kEndPosL = new Vector3(138.7f, 359.1f, -200);
    public static readonly Vector3 kEndPosR = new Vector3(191.3f, 359.1f, -200);
    /// <summary>
    /// Set in Start and used both as the slide-in target and as the base of the hidden position 100
    /// units above.
    /// </summary>
    public Vector3 kEndPos = new Vector3();

	public GameObject AttributeIcon;

    public GameObject continuityCollectNum { get { return _continuityCollectNum; } }
    public GameObject continuityCollectNumber1 { get { return _continuityCollectNumber1; } }
    public GameObject continuityCollectNumber10 { get { return _continuityCollectNumber10; } }

    public GameObject _continuityCollectNum;
    public GameObject _continuityCollectNumber1;
    /// <summary>
    /// The tens digit: a clone of the ones digit, created on the first combo of 10 or more and
    /// destroyed when the counter hides.
    /// </summary>
    public GameObject _continuityCollectNumber10;

    /// <summary>
    /// Holds the last combo shown, capped at 99 for the two-digit display.
    /// </summary>
    private int currentCombo = 0;
    private bool _isActive = false;

    public void Start()
    {
		if (EL_Singleton<PlayersStatus>.GetInstance ().GetConfigStatus_ZOKUSEI () == 0) {
			AttributeIcon.SetActive(true);	
			kEndPos = kEndPosL;
		} else {
			AttributeIcon.SetActive(false);
			kEndPos = kEndPosR;
		}

        _continuityCollectNum = transform.FindChild("ContinuityCollectNum").gameObject;
        _continuityCollectNumber1 = _continuityCollectNum.transform.FindChild("ContinuityCollectNumber").gameObject;

        _continuityCollectNum.SetActive(false);
        _continuityCollectNum.transform.localPosition = kEndPos + new Vector3(0, 100f, 0);
        _continuityCollectNumber1.SetActive(false);
    }

    public void Init()
	{
	}

	void Update()
	{
        // Comparing with the capped value keeps large combos from refreshing every frame. For
        // example, a comboNum of 120 caps to 99; once currentCombo is 99, nothing runs.
        if (currentCombo != Mathf.Min(EL_Singleton< QuestManager >.GetInstance().comboNum, 99)) {
            currentCombo = EL_Singleton< QuestManager >.GetInstance().comboNum;
            if (currentCombo > 99) {
                currentCombo = 99;
            }

            if (_isActive == false) {
                // A combo of 1 never shows the counter; the first slide-in happens at 2.
                if (currentCombo > 1) {
                    _continuityCollectNum.SetActive(true);
                    iTween.MoveTo(_continuityCollectNum, iTween.Hash("position", kEndPos, "islocal", true, "time", 0.5f));
                    _isActive = true;

                    SetupChainNumber(currentCombo);
                }
            } else {
                if (currentCombo <= 1) {
                    // Resets the counter to its hidden start point so the next show slides in
                    // again.
                    _continuityCollectNum.transform.localPosition = kEndPos + new Vector3(0, 100f, 0);
                    _continuityCollectNum.SetActive(false);
                    _isActive = false;

                    if (_continuityCollectNumber10 != null) {
                        Destroy(_continuityCollectNumber10);
                        _continuityCollectNumber10 = null;
                    }
                } else {
                    SetupChainNumber(currentCombo);
                }
            }
        }
	}

    private void SetupChainNumber(int num) {
        _continuityCollectNumber1.SetActive(true);
        // The ones digit uses the sprite "q" plus num % 10. For example, 37 gives "q7".
        _continuityCollectNumber1.GetComponent<exSprite>().SetSprite(_continuityCollectNumber1.GetComponent<exSprite>().atlas, _continuityCollectNumber1.GetComponent<exSprite>().atlas.GetIndexByName("q" + (num % 10).ToString()), false);
        _continuityCollectNumber1.GetComponent<exSprite>().Commit();

        // For two digits, the ones sprite moves right and a tens clone is made once as its
        // sibling. The tens clone uses num / 10 % 10, so 37 gives "q3".
        if (num >= 10) {
            _continuityCollectNumber1.transform.localPosition = new Vector3(9.6f, 11.5f, -5.0f);

            if (_continuityCollectNumber10 == null) {
                _continuityCollectNumber10 = (GameObject)Instantiate(_continuityCollectNumber1);
                _continuityCollectNumber10.transform.parent = _continuityCollectNumber1.transform.parent;
                _continuityCollectNumber10.transform.localPosition = new Vector3(-15.9f, 11.5f, -5.0f);
            }
            _continuityCollectNumber10.GetComponent<exSprite>().SetSprite(_continuityCollectNumber10.GetComponent<exSprite>().atlas, _continuityCollectNumber10.GetComponent<exSprite>().atlas.GetIndexByName("q" + (num / 10 % 10).ToString()), false);
            _continuityCollectNumber10.GetComponent<exSprite>().Commit();
        } else {
            // A single digit is placed at the centre position instead.
            _continuityCollectNumber1.transform.localPosition = new Vector3(-1f, 10f, -5f);
        }

        // Every refresh spawns a PanelSweep effect under the counter, reached through
        // GameManager's battleUI, at 0.55 scale.
        GameObject effect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
        effect.transform.parent = EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().continuityCollectNum.transform;
        effect.transform.localPosition = new Vector3(-1.86f, 2.26f, -10.0f);
        effect.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
    }

    /// <summary>
    /// アンサースキルロゴ演出
    /// </summary>
    /// <param name="is_in"></param>
    public void PlayAnswerSkill(bool is_in) {
        GameObject o = this.transform.FindChild("logo_answerskill").gameObject;
        if (is_in) {
            o.SetActive(true);
            o.GetComponent<Animation>().Play("IN");
        } else {
            // OUT plays only if the logo is active in the hierarchy. The coroutine is started by
            // name with a 2 second delay.
            if (o.activeInHierarchy) {
                this.transform.FindChild("logo_answerskill").GetComponent<Animation>().Play("OUT");
                StartCoroutine("OnAnswerSkillEnd", 2.0f);   //公開を少し遅らせる
            }
        }
    }
    /// <summary>
    /// アンサースキルロゴ -> 非表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnAnswerSkillEnd(float time) {
        // Waits the given seconds, then deactivates the logo found by name.
        yield return new WaitForSeconds(time);

        this.transform.FindChild("logo_answerskill").gameObject.SetActive(false);
    }
}
