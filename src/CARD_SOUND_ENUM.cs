//CardManager.CardManager_SEPlay の番号 (4:Set 5:Cancel)
public enum CARD_SOUND_ENUM
{
	eSoundSortSwap = 4,
	eSoundNGconfirm = 5,
}
