/*
 * Drives a two-panel deck carousel. mainHolder shows the current deck, and subHolder is filled
 * with the next one for a 0.2 s slide across 600 units. Left and right hits, including swipes
 * longer than 40 units, change currentDeckNo. The waiting flag and lockDeck keep it to one change
 * at a time. InitDeck and InitDeckCai slide the main panel in and call the stored callback when
 * the tween ends, while CloseAnimation and CloseCaiAnimation slide it out. The Cai variants fill
 * the panel from GameManager's quest-indexed card list instead of a user deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckSelector : MonoBehaviour {

	[SerializeField]
	private DeckHolder mainHolder;
	[SerializeField]
	private DeckHolder subHolder;
	[SerializeField]
	private GameObject arrowL;
	[SerializeField]
	private GameObject arrowR;
	[SerializeField]
	private GameObject text;
	[SerializeField]
	private bool initTransition = true;
	
	public int currentDeckNo { get; private set; }
	/// <summary>
	/// True while an iTween component is attached to this GameObject itself.
	/// </summary>
	public bool isMoving {
		get {
			return GetComponent<iTween>() != null;
		}
	}
	public bool lockDeck;
	
	/// <summary>
	/// Stored by both Init methods and invoked without a null check, so callers must pass a
	/// callback.
	/// </summary>
	private System.Action initDeckCallback;
	/// <summary>
	/// Set when a slide starts and cleared by the ChangeDeck callback 0.5 s later.
	/// </summary>
	private bool waiting;
	private System.Action closeAnimationCallback;
	private System.Action closeCaiAnimationCallback;

	/// <summary>
	/// Minimum horizontal distance between press and release for a swipe to count.
	/// </summary>
	private const float SWIPE_LENGTH = 40f;
	private enum Direction {
		ToLeft,
		ToRight
	}

	
	public void InitDeck(System.Action callback) {
		
		// メインデッキ設定
		currentDeckNo = GameManager.GetInstance().GetMainDeckNo();
		SetMainDeck(currentDeckNo);
		SetArrow(currentDeckNo);
		
		initDeckCallback = callback;
		
		// 初期遷移
		if(initTransition) {
			subHolder.transform.localPosition = new Vector3(600, 0, 0);
			mainHolder.transform.localPosition = new Vector3(600, 0, 0);
			iTween.MoveTo(mainHolder.gameObject,  iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnInitDeckComplete", "oncompletetarget", gameObject));
			iTween.MoveTo(text,  iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.linear));
		}
		else OnInitDeckComplete();
	}

	public void InitDeckCai(System.Action callback) {
		
		// メインデッキ設定
		currentDeckNo = GameManager.GetInstance().GetMainDeckNo();

		// The panel shows the list for the current quest index, while the arrows still follow the
		// main deck number.
		int  selectno = StageManager.GetInstance().current_quest_index;
		SetMainDeckCai(selectno);
		SetArrow(currentDeckNo);
		
		initDeckCallback = callback;
		
		// 初期遷移
		if(initTransition) {
			subHolder.transform.localPosition = new Vector3(600, 0, 0);
			mainHolder.transform.localPosition = new Vector3(600, 0, 0);
			iTween.MoveTo(mainHolder.gameObject,  iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnInitDeckComplete", "oncompletetarget", gameObject));
			iTween.MoveTo(text,  iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.linear));
		}
		else OnInitDeckComplete();
	}
	
	public void OnInitDeckComplete() {
		initDeckCallback();
	}
	
	void OnLHit() {

		// 一番左の場合
		if(currentDeckNo <= 0 || waiting || lockDeck) return;
		// Set before the slide starts, so further hits during the 0.5 s wait are ignored.
		waiting = true;
		SetArrow(currentDeckNo-1);
		
		// currentDeckNo changes only in this delegate, after the coroutine's wait, not when the
		// hit arrives.
		ChangeDeck(currentDeckNo, currentDeckNo-1, Direction.ToRight, delegate {
			currentDeckNo--;
			waiting = false;
		});
	}
	
	void OnRHit() {
		
		// 一番右の場合
		int maxDeckNum = GameManager.GetInstance().GetMaxDeckNum();
		// For example, with maxDeckNum 3 and currentDeckNo 2, 3 >= 3, so the hit is ignored.
		if(currentDeckNo+1 >= maxDeckNum || waiting || lockDeck) return;
		waiting = true;
		SetArrow(currentDeckNo + 1);
		ChangeDeck(currentDeckNo, currentDeckNo+1, Direction.ToLeft, delegate {
			currentDeckNo++;
			waiting = false;
		});
	}
	
	void SetMainDeck(int deckNo) {
		
		SetDeck(deckNo, mainHolder);
	}

	void SetMainDeckCai(int selectno) {
		
		SetDeckCai(selectno, mainHolder);
	}
	
	void SetSubDeck(int deckNo) {
		SetDeck(deckNo, subHolder);
	}
	
	void SetDeck(int deckNo, DeckHolder holder) {
		
		var data = GameManager.GetInstance().GetUserDeck(deckNo);
		
		List<Texture2D> smallTextures = new List<Texture2D>();
		List<int> attrs = new List<int>();
		List<int> raritys = new List<int>();

		// Each card adds its texture, attr and rarity at the same index, which keeps the three
		// arrays parallel for DeckHolder.
		foreach(var d in data) {
			smallTextures.Add(d.smallTexture);
			attrs.Add(d.attr);
			raritys.Add(d.rarity);
		}
		
		holder.SetIcons(smallTextures.ToArray(), attrs.ToArray(),raritys.ToArray());
		
	}

	void SetDeckCai(int selectno, DeckHolder holder) {
		
		
		
		// selectno must be a valid index into caiCardDataList.
		var data = GameManager.GetInstance().caiCardDataList[selectno];
		
		List<Texture2D> smallTextures = new List<Texture2D>();
		List<int> attrs = new List<int>();
		List<int> raritys = new List<int>();

		foreach(var d in data) {
			smallTextures.Add(d.smallTexture);
			attrs.Add(d.attr);
			raritys.Add(d.rarity);
		}
		
		holder.SetIconsCai(smallTextures.ToArray(), attrs.ToArray(),raritys.ToArray());
		
	}
	
	void ChangeDeck(int fromNo, int toNo, Direction direction, System.Action callback) {
		StartCoroutine(_ChangeDeck(fromNo, toNo, direction, callback));
	}
	
	IEnumerator _ChangeDeck(int fromNo, int toNo, Direction direction, System.Action callback) {
	
		// デッキ入れ替え
		SetMainDeck(fromNo);
		SetSubDeck(toNo);
		
		// スライド開始
		if(direction == Direction.ToLeft) {
			mainHolder.transform.localPosition = Vector3.zero;
			iTween.MoveTo(mainHolder.gameObject, iTween.Hash("x", -600.0f, "time", 0.2f, "easetype", iTween.EaseType.linear));
			
			subHolder.transform.localPosition = new Vector3(600, 0, 0);
			iTween.MoveTo(subHolder.gameObject, iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.linear));
		}
		else {
			mainHolder.transform.localPosition = Vector3.zero;
			iTween.MoveTo(mainHolder.gameObject, iTween.Hash("x", 600.0f, "time", 0.2f, "easetype", iTween.EaseType.linear));
			
			subHolder.transform.localPosition = new Vector3(-600, 0, 0);
			iTween.MoveTo(subHolder.gameObject, iTween.Hash("x", 0, "time", 0.2f, "easetype", iTween.EaseType.linear));
		}
		
		// Waits 0.5 s, longer than the 0.2 s slide. Afterwards the new deck sits on subHolder at 0
		// and mainHolder rests off-screen, until the next change refills main and resets it to 0.
		yield return new WaitForSeconds(0.5f);
		callback();
	}
	
	public void CloseAnimation(System.Action callback) {
		// Main is refilled with the current deck and put back at 0, because after a change the
		// visible deck is on subHolder.
		SetMainDeck(currentDeckNo);
		
		subHolder.transform.localPosition = new Vector3(600, 0, 0);

		mainHolder.transform.localPosition = new Vector3(0, 0, 0);
		this.closeAnimationCallback = callback;
		iTween.MoveTo(mainHolder.gameObject,  iTween.Hash("x", 600, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnCloseAnimationComplete", "oncompletetarget", gameObject));
		iTween.MoveTo(text,  iTween.Hash("x", 600, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}
	
	/// <summary>
	/// Invoked without a null check, so CloseAnimation needs a callback.
	/// </summary>
	void OnCloseAnimationComplete() {
		closeAnimationCallback();
	}

	public void CloseCaiAnimation(System.Action callback) {

		int  selectno = StageManager.GetInstance().current_quest_index;
		SetMainDeckCai(selectno);
		
		subHolder.transform.localPosition = new Vector3(600, 0, 0);
		
		mainHolder.transform.localPosition = new Vector3(0, 0, 0);
		this.closeCaiAnimationCallback = callback;
		iTween.MoveTo(mainHolder.gameObject,  iTween.Hash("x", 600, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnCloseCaiAnimationComplete", "oncompletetarget", gameObject));
		iTween.MoveTo(text,  iTween.Hash("x", 600, "time", 0.2f, "easetype", iTween.EaseType.linear));
	}
	
	void OnCloseCaiAnimationComplete() {
		closeCaiAnimationCallback();
	}
	
	/// <summary>
	/// For example, with maxDeckNum 3, deck 0 shows only the right arrow, deck 1 shows both, and
	/// deck 2 shows only the left.
	/// </summary>
	void SetArrow(int deckNo) {
		
		// 左矢印
		bool isL = deckNo > 0? true : false;
		arrowL.renderer.enabled = isL;
		
		// 右矢印
		int maxDeckNum = GameManager.GetInstance().GetMaxDeckNum();
		bool isR = deckNo < maxDeckNum-1? true : false;
		arrowR.renderer.enabled = isR;
	}
	
	Vector3 swipeBeginPos = Vector3.zero;
	void OnPressedSwipe(Vector3 pos) {
		swipeBeginPos = pos;
	}
	
	void OnReleasedSwipe(Vector3 pos) {
		
		// 左へ
		if(swipeBeginPos.x < pos.x - SWIPE_LENGTH) {
			OnLHit();
		}
		// 右へ
		else if(swipeBeginPos.x > pos.x + SWIPE_LENGTH) {
			OnRHit();
		}
	}
}
