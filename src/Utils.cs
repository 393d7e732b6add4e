/*
 * Static helpers with no shared state: image path builders, attribute bit tests and the affinity
 * lookup used by both damage formulas, transform and animation utilities, texture and object
 * cleanup that also clears the caller's reference, colour conversion, a delayed-callback
 * coroutine, and URL and time formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//共通の小道具 (オブジェクト操作、画像パス、属性、ダメージ計算)
public class Utils
{
	//画像パスは IMGHOST + "/img/" からの相対 (RequestImageAction.setImagePath)
	public static string GetCardIconPath(string smallImg)
	{
		// For "abc" this gives "card/small/abc.png", and the other image paths follow the same
		// pattern.
		return "card/small/" + smallImg + ".png";
	}

	public static string GetBigCardImagePath(string middleImg)
	{
		return "card/middle/" + middleImg + ".png";
	}

	public static string GetBigCharaImagePath(string bigImg)
	{
		return "card/big/" + bigImg + ".png";
	}

	public static string GetNpcPath(string npcImg)
	{
		return "npc/" + npcImg + ".png";
	}

	//SSカードの背景 (Resources)
	public static string GetSSCardBackgroundPath(int attr)
	{
		return "Textures/EditCard/ss_bg" + attr;
	}

	//属性ごとのカード枠 (火:own_frame3 水:own_frame1 雷:own_frame2)
	public static string GetFrameName(int attr, int rarity)
	{
		switch (attr) {
		case Consts.ATTR_F: return "own_frame3";
		case Consts.ATTR_W: return "own_frame1";
		case Consts.ATTR_T: return "own_frame2";
		}
		return string.Empty;
	}

	public static string AttributeToText(int attr)
	{
		switch (attr) {
		case Consts.ATTR_F: return GameString.GetString("ATTRIBUTE_FIRE");
		case Consts.ATTR_W: return GameString.GetString("ATTRIBUTE_WATER");
		case Consts.ATTR_T: return GameString.GetString("ATTRIBUTE_THUNDER");
		}
		return string.Empty;
	}

	//火・雷・水の有無から属性ビット (Consts.CARD_ATTR_BIT_*)
	public static int ToAttr(int fire, int thunder, int water)
	{
		int bits = 0;
		// Any positive count sets the bit, so fire 1, thunder 0 and water 2 give the F and W bits
		// together.
		if (fire > 0) bits |= Consts.CARD_ATTR_BIT_F;
		if (water > 0) bits |= Consts.CARD_ATTR_BIT_W;
		if (thunder > 0) bits |= Consts.CARD_ATTR_BIT_T;
		return bits;
	}

	//属性ビットに属性 (Consts.ATTR_F/W/T) が含まれるか
	public static bool ContainsAttr(int bits, int attr)
	{
		if (attr < Consts.ATTR_F || attr > Consts.ATTR_T) {
			return false;
		}
		// Tests the bit numbered attr, so an attr of 2 checks mask 4; an attribute out of range
		// returns false before any shift.
		return (bits & (1 << attr)) != 0;
	}

	//相性倍率 (Consts.AISHOU[攻撃側, 受け側])。属性が無い場合は等倍
	private static float Aishou(int attackAttr, int targetAttr)
	{
		if (attackAttr < Consts.ATTR_F || attackAttr > Consts.ATTR_T || targetAttr < Consts.ATTR_F || targetAttr > Consts.ATTR_T) {
			return Consts.AISHOU_NORMAL;
		}
		// The table is indexed by the attacker's attribute first and the target's second.
		return Consts.AISHOU[attackAttr, targetAttr];
	}

	//敵からプレイヤーへのダメージ: (攻撃力 × 倍数 × (1 + 割合) + 加算値) × 相性 × 乱数(0.9〜1.1)。最低1
	public static int CaluculatePlayerDamage(int power, int times, float percentage, int value, int attackAttr, int targetAttr, float adjust)
	{
		float damage = (power * times * (1f + percentage) + value) * Aishou(attackAttr, targetAttr) * adjust;
		// With affinity 1 and adjust 1, power 100, times 2, percentage 0.5 and value 10 give 310.
		// The int cast truncates, so results below 1, including negatives, become 1.
		return Mathf.Max(1, (int)damage);
	}

	//必殺技のダメージ: (威力 × (1 + 割合) + 加算値) × 相性 × (1 + コンボ数 × 1%) × 乱数。最低1
	public static int CaluculateSSDamage(int damage, float percentageUp, int valueUp, int skillAttr, int targetAttr, int comboNum, float adjust)
	{
		// With affinity 1 and adjust 1, damage 1000 with a 0.2 rise and 50 added gives 1250, and
		// 10 combos multiply that by 1.1 to 1375.
		float value = (damage * (1f + percentageUp) + valueUp) * Aishou(skillAttr, targetAttr) * (1f + comboNum * 0.01f) * adjust;
		return Mathf.Max(1, (int)value);
	}

	//覚醒済み (先頭から awakeSkillLevel 個) のスキル
	public static List<SkillData> GetValidAwakeSkills(UserDeckData userDeckData)
	{
		List<SkillData> skills = new List<SkillData>();
		if (userDeckData == null || userDeckData.AwakeSkills == null) {
			return skills;
		}
		// Takes at most awakeSkillLevel entries and never reads past the array; null entries are
		// skipped, so the list can be shorter than the level.
		for (int i = 0; i < userDeckData.AwakeSkills.Length && i < userDeckData.awakeSkillLevel; i++) {
			if (userDeckData.AwakeSkills[i] != null) {
				skills.Add(userDeckData.AwakeSkills[i]);
			}
		}
		return skills;
	}

	//子オブジェクトのアクティブをまとめて切り替える
	public static void DeactivateChildren(GameObject parent, bool active)
	{
		if (parent == null) {
			return;
		}
		// Only direct children are set, each to the given value; deeper descendants are left
		// alone.
		foreach (Transform child in parent.transform) {
			child.gameObject.SetActive(active);
		}
	}

	public static void InitTransform(Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	//子孫から名前で探す (無ければnull)
	public static Transform TransformFind(Transform parent, string name)
	{
		// The depth-first search runs first, and Transform.Find, which also accepts a path such as
		// "a/b", is the fallback.
		return TransformFindDeep(parent, name) ?? parent.Find(name);
	}

	static Transform TransformFindDeep(Transform parent, string name)
	{
		// Each child is checked before its own descendants, so the first match in that order wins.
		foreach (Transform child in parent) {
			if (child.name == name) {
				return child;
			}
			Transform found = TransformFindDeep(child, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	//配下のAnimationを再生/停止する。names があればその名前のオブジェクトだけ
	public static void AnimationPlayAll(GameObject root, bool play, string[] names = null)
	{
		// The true argument includes inactive objects, and the root's own Animation is included
		// too.
		foreach (Animation anim in root.GetComponentsInChildren<Animation>(true)) {
			if (names != null && Array.IndexOf(names, anim.gameObject.name) < 0) {
				continue;
			}
			if (play) {
				anim.Play();
			} else {
				anim.Stop();
			}
		}
	}

	public static void DestroyTexture(ref Texture2D texture)
	{
		if (texture != null) {
			UnityEngine.Object.Destroy(texture);
		}
		texture = null;
	}

	public static void DestroyTexture(ref Texture2D[] textures)
	{
		if (textures != null) {
			for (int i = 0; i < textures.Length; i++) {
				DestroyTexture(ref textures[i]);
			}
		}
		textures = null;
	}

	public static void DestroyTexture(ref List<Texture2D> textures)
	{
		if (textures != null) {
			foreach (Texture2D texture in textures) {
				if (texture != null) {
					UnityEngine.Object.Destroy(texture);
				}
			}
		}
		textures = null;
	}

	public static void SafeDestroy(ref GameObject obj)
	{
		if (obj != null) {
			UnityEngine.Object.Destroy(obj);
		}
		obj = null;
	}

	//カメラと同じ向きにする
	public static void SetBillBoard(GameObject obj, Camera camera)
	{
		if (obj != null && camera != null) {
			obj.transform.rotation = camera.transform.rotation;
		}
	}

	//h: 色相(度) s, v: 0〜1
	public static Color GetRGBbyHSV(float h, float s, float v)
	{
		// Brings any hue into 0 to 360 before dividing it into sixths: -30 becomes 330, which is
		// sector 5 and falls through to the last return.
		h = ((h % 360f) + 360f) % 360f / 60f;
		int i = (int)h;
		float f = h - i;
		float p = v * (1f - s);
		float q = v * (1f - s * f);
		float t = v * (1f - s * (1f - f));
		// With h 120, s 1 and v 1 the sector is 2, f is 0, and p and t are both 0, giving pure
		// green (0, 1, 0).
		switch (i) {
		case 0: return new Color(v, t, p);
		case 1: return new Color(q, v, p);
		case 2: return new Color(p, v, t);
		case 3: return new Color(p, q, v);
		case 4: return new Color(t, p, v);
		}
		return new Color(v, p, q);
	}

	/// <summary>
	/// This runs only when started as a coroutine; with a null callback it just waits.
	/// </summary>
	public static IEnumerator WaitForSecondsCallback(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		if (callback != null) {
			callback();
		}
	}

	//UTCの日時をUNIX秒に
	public static int DateTimeToUnixTime(DateTime utc)
	{
		// DateTime subtraction ignores Kind, so a local time passed in is counted as if it were
		// UTC; fractional seconds are truncated.
		return (int)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	//Webページ用にOS種別とアプリのバージョンを付ける
	public static string AddOSTypeAndVersionToURL(string url)
	{
		// "x?a=1" gets "&os=android&ver=" followed by the native version name, and a URL without
		// "?" gets "?" instead.
		return url + (url.Contains("?") ? "&" : "?") + "os=android&ver=" + NetworkNative.getNativeVersionName();
	}
}
