/*
 * Fans three parallel arrays out to the slot sprites. Slot i is shown and filled only when both
 * textures and attrs have an entry i; otherwise it is hidden. The two methods differ only in which
 * DeckCardSprite setter they call.
 */
using UnityEngine;

public class DeckHolder : MonoBehaviour {
		
	[SerializeField]
	private DeckCardSprite[] cards;

	public void SetIcons(Texture2D[] textures, int[] attrs, int[] raritys) {
		for (int i=0; i<cards.Length; i++) {
			
			// raritys is indexed without a length check, so it must cover every shown slot.
			if(textures.Length > i && attrs.Length > i) {
				cards[i].gameObject.SetActive(true);
				cards[i].SetCard(textures[i], attrs[i], raritys[i]);
			}
			else {
				cards[i].gameObject.SetActive(false);
			}
		}
	}


	public void SetIconsCai(Texture2D[] textures, int[] attrs, int[] raritys) {
		for (int i=0; i<cards.Length; i++) {
			
			if(textures.Length > i && attrs.Length > i) {
				cards[i].gameObject.SetActive(true);
				cards[i].SetCaiCard(textures[i], attrs[i], raritys[i]);
			}
			else {
				cards[i].gameObject.SetActive(false);
			}
		}
	}
}
