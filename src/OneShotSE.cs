/*
 * Plays its clip once on Start and counts frame time. When the clip's length has passed, it
 * restarts if the AudioSource's loop flag is set and otherwise destroys itself. OnDestroy runs the
 * completion callback once.
 */
using UnityEngine;

/// <summary>
/// 一度だけ再生して、終わったら自分を破棄するサウンド
/// </summary>
public class OneShotSE : MonoBehaviour {

	public delegate void OnCompleteDelegate();

	// 再生する音
	public AudioClip SE;

	// 音の長さ
	private float mLength;
	// 経過時間
	private float mSeconds;

	// 破棄されたときのコールバック
	private OnCompleteDelegate onCompleteDelegate;

	private void Start()
	{
		mLength = SE.length;
		mSeconds = 0.0f;
		audio.PlayOneShot(SE);
	}

	private void Update()
	{
		// 再生が終わった
		if(mSeconds >= mLength){
			if(audio.loop){
				LoopRestart();
			}
			else {
				Destroy(gameObject);
			}
		}
		// Time is added after the check, so the end is handled on the first frame whose elapsed
		// time reaches the length.
		mSeconds += Time.deltaTime;
	}

	// 最初から再生しなおす
	private void LoopRestart()
	{
		mSeconds = 0.0f;
		audio.PlayOneShot(SE);
	}

	private void OnDestroy()
	{
		if(onCompleteDelegate != null){
			onCompleteDelegate();
			onCompleteDelegate = null;
		}
	}

	public void SetCompleteDelegate(OnCompleteDelegate _handle)
	{
		onCompleteDelegate = _handle;
	}
}
