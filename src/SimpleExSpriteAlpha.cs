/*
 * Play records the sprite's alpha before any fade, and Update then runs a triangle wave between
 * from and to. Stop puts the recorded alpha back.
 */
using UnityEngine;

//同じオブジェクトの exSprite の透明度を from と to の間で往復させる。isAutoPlay なら Start で始める
public class SimpleExSpriteAlpha : MonoBehaviour
{
	public float from = 1.0f;
	public float to = 0.0f;
	//片道の秒数
	public float time = 1.0f;
	public bool isAutoPlay = true;

	private exSprite m_sprite;
	private float m_startAlpha;
	private float m_timer;
	private bool m_isPlaying;

	void Start()
	{
		if (isAutoPlay) Play();
	}

	void Update()
	{
		if (!m_isPlaying) return;
		m_timer += Time.deltaTime;
		// With time 1 and 1.5 seconds gone, t is 1.5, folded to 0.5 on the way back; a time of 0
		// or less holds the alpha at to.
		float t = time > 0.0f ? (m_timer / time) % 2.0f : 1.0f;
		SetAlpha(from + (to - from) * (t > 1.0f ? 2.0f - t : t));
	}

	public void Play()
	{
		Stop();
		m_sprite = GetComponent<exSprite>();
		m_startAlpha = m_sprite.color.a;
		m_timer = 0.0f;
		m_isPlaying = true;
		SetAlpha(from);
	}

	//止めると元の透明度に戻す
	public void Stop()
	{
		if (!m_isPlaying) return;
		m_isPlaying = false;
		SetAlpha(m_startAlpha);
	}

	private void SetAlpha(float alpha)
	{
		Color color = m_sprite.color;
		color.a = alpha;
		m_sprite.color = color;
	}
}
