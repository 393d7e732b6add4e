/*
 * Play records the local position, scale and rotation, then starts one looping iTween of the
 * chosen kind. Stop halts every iTween on the object and, if Play had run, puts the recorded
 * transform back.
 */
using UnityEngine;

//付けたオブジェクトを iTween で繰り返し動かす (移動・拡大・回転)。isAutoPlay なら Start で始める
public class SimpleITween : MonoBehaviour
{
	public enum TYPE
	{
		MOVE,
		SCALE,
		ROTATE,
	}

	public TYPE type = TYPE.MOVE;
	//動かす量 (拡大は元の大きさへの足し分)
	public Vector3 amount = Vector3.zero;
	public float time = 1.0f;
	public float delay = 0.0f;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
	public iTween.LoopType loopType = iTween.LoopType.pingPong;
	public bool isAutoPlay = true;

	//止めた時に戻す元の形
	private Vector3 m_position;
	private Vector3 m_scale;
	private Quaternion m_rotation;
	private bool m_isPlaying;

	void Start()
	{
		if (isAutoPlay) Play();
	}

	public void Play()
	{
		// Stopping first restores the transform, so a repeated Play records the rest pose and not
		// a mid-tween one.
		Stop();
		m_position = transform.localPosition;
		m_scale = transform.localScale;
		m_rotation = transform.localRotation;
		m_isPlaying = true;
		switch (type) {
		case TYPE.MOVE:
			iTween.MoveBy(gameObject, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
			break;
		case TYPE.SCALE:
			// The target is the recorded scale plus amount, so (1,1,1) with amount (0.2,0.2,0)
			// tweens to (1.2,1.2,1).
			iTween.ScaleTo(gameObject, iTween.Hash("scale", m_scale + amount, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
			break;
		case TYPE.ROTATE:
			iTween.RotateAdd(gameObject, iTween.Hash("amount", amount, "time", time, "delay", delay, "easetype", easeType, "looptype", loopType));
			break;
		}
	}

	public void Stop()
	{
		iTween.Stop(gameObject);
		if (!m_isPlaying) return;
		m_isPlaying = false;
		transform.localPosition = m_position;
		transform.localScale = m_scale;
		transform.localRotation = m_rotation;
	}
}
