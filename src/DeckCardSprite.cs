/*
 * Draws one deck slot's card. SetCard puts the texture on the card object, lets Cards.ReplaceFrame
 * restyle the frame, and shows the glow sprite only for rarity 9 and above. SetCaiCard sets the
 * same texture but uses ReplaceFrameX instead. ReplaceFrameX picks a frame sprite by attribute
 * from the frame's own atlas and spawns a rarity icon prefab under the frame. That icon is tracked
 * in raritytex so the next call can destroy it.
 */
using UnityEngine;

public class DeckCardSprite : MonoBehaviour {

	[SerializeField]
	private GameObject card;
	[SerializeField]
	private exSprite frame;
	[SerializeField]
	private GameObject raritytex;
	[SerializeField]
	private exSprite raritytex2;
	[SerializeField]
	private exSprite ssCardEffect;

	public void SetCard(Texture2D texture, int attr, int rarity) {
		card.renderer.material.mainTexture = texture;
		Cards.ReplaceFrame(frame, attr, rarity);

		//SSR以上の場合はむりやりここで光らせます
		if(rarity>= 9)	ssCardEffect.gameObject.SetActive(true);
		else ssCardEffect.gameObject.SetActive(false);
	}

	public void ReplaceFrameX(exSprite sprite, int attr, int rarity)
	{
		
		string name = string.Empty;
		// Only attributes 0, 1 and 2 have a case here; any other attr keeps the initial name.
		switch(attr)
		{
		case 0: name = "own_frame3"; break;
		case 1: name = "own_frame1"; break;
		case 2: name = "own_frame2"; break;
		}
		
		int index = sprite.atlas.GetIndexByName(name);
		sprite.SetSprite(sprite.atlas, index);
		sprite.Commit();
		
		// A fresh rarity icon is instantiated under the frame on every call, and the previous one
		// is destroyed.
		if(raritytex != null) Object.Destroy(raritytex);
		raritytex = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Common/icon"));
		raritytex.transform.parent = sprite.transform;
		raritytex.transform.localPosition = new Vector3(15, -15, -5);
		GameObject icon = raritytex.transform.FindChild("Chara").gameObject;
		icon.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);;
		Texture2D raritytexture;
		// Rarities 1 to 8 each map to a texture. For any other value, such as 9 or 0,
		// raritytexture is null and the icon's Chara child is hidden instead.
		switch (rarity)
		{
		case 1: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_C"); break;
		case 2: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_Cplus"); break;
		case 3: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_B"); break;
		case 4: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_Bplus"); break;
		case 5: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_A"); break;
		case 6: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_Aplus"); break;
		case 7: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_S"); break;
		case 8: raritytexture = (Texture2D)Resources.Load("Textures/Common/rare_SS"); break;
		default: raritytexture = null; break;
		}
		
		if(raritytexture != null) icon.renderer.material.mainTexture = raritytexture;
		else icon.SetActive(false);
		// The prefab's Frame child is hidden on every call, so only the Chara image of the icon
		// shows.
		GameObject rareframe = raritytex.transform.FindChild("Frame").gameObject;
		rareframe.SetActive(false);
		
	}

	public void SetCaiCard(Texture2D texture, int attr, int rarity) {
		card.renderer.material.mainTexture = texture;
		Debug.Log("SetCaiCardSetCaiCardSetCaiCardSetCaiCardSetCaiCard++++++++++++++++++");

		// Unlike SetCard, this path never touches ssCardEffect, so the glow keeps whatever state
		// it last had.
		ReplaceFrameX(frame, attr, rarity);

	}
	
}
