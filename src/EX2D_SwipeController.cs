/*
 * Keeps static state shared by every instance: the current SwipeInfo and the objects that have
 * turned swiping off.
 */
using System.Collections.Generic;
using UnityEngine;

//ex2Dのスワイプ: スワイプで動かす対象とその範囲、スワイプを止めている画面を持つ
public class EX2D_SwipeController : MonoBehaviour
{
	public class SwipeInfo
	{
		public enum TYPE { Y, X }

		public GameObject target;
		public Vector2 pos_min;
		public Vector2 pos_max;
		public Vector2 pos_min_limit;
		public Vector2 pos_max_limit;
		public TYPE type = TYPE.Y;
	}

	private static SwipeInfo swipeInfo;
	//スワイプを止めている画面。空のときだけスワイプできる
	private static List<GameObject> disablers = new List<GameObject>();

	public static void SetSwipeInfo(SwipeInfo info)
	{
		swipeInfo = info;
	}

	public static void SetEnable(bool isEnable, GameObject requester)
	{
		// Removes destroyed objects and any earlier entry of this requester, so each requester is
		// listed at most once; a false call then adds it back, and a true call leaves it out.
		disablers.RemoveAll(o => o == null || o == requester);
		if (!isEnable) disablers.Add(requester);
	}
}
