/*
 * Fills the friend draw entry with the player's friend points, using thousands separators. SetInfo
 * switches between the paid and free cost labels.
 */
using UnityEngine;

public class GachaList_mate : MonoBehaviour
{
    [SerializeField]
    private exSpriteFont text_mate;
    [SerializeField]
    private GameObject obj_mate_200;
    [SerializeField]
    private GameObject obj_mate_free;
    [SerializeField]
    private GameObject obj_button;

	private void Start()
	{
		text_mate.text = string.Format(GameString.GetString("GACHA_MY_FP"), EL_Singleton<PlayersStatus>.GetInstance().FriendPoint.ToString("#,0"));
		text_mate.Commit();
	}

	public void SetInfo(bool isFree)
	{
		obj_mate_200.SetActive(!isFree);
		obj_mate_free.SetActive(isFree);
	}
}
