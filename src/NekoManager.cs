using UnityEngine;

/// <summary>
/// The guide on the area and quest screens (prefab Prefabs/System/Neko/Neko): Wiz or her cat, with a message
/// window that shows the line it says.
/// </summary>
public class NekoManager : EL_Singleton<NekoManager>
{
	// Set while the cat stands apart from the quest screen after a wrong answer.
	public static bool if_answer_wrong = false;

	public GameObject NekoWindow;
	public SysFontText CatsTalk;
	[SerializeField]
	private GameObject neko;
	[SerializeField]
	private GameObject wiz;

	private bool isModeNeko;

	protected override void Initialize(){
	}

	/// <summary>
	/// Shows a line. An empty one (the tutorial's lines, by quest progress and quest id) has no text to show here.
	/// </summary>
	public void setNekoMessage(string message, int progress, int questId)
	{
		CatsTalk.Text = message ?? string.Empty;
	}

	public bool IsModeNeko()
	{
		return isModeNeko;
	}

	public void WizToNeko()
	{
		isModeNeko = true;
		wiz.SetActive(false);
		neko.SetActive(true);
	}

	public void NekoToWiz()
	{
		isModeNeko = false;
		neko.SetActive(false);
		wiz.SetActive(true);
	}

	public void HideNekoAll()
	{
		NekoWindow.SetActive(false);
		neko.SetActive(false);
		wiz.SetActive(false);
	}

	public void ShowNekoMessage()
	{
		NekoWindow.SetActive(true);
	}

	public void NekoDestroy()
	{
		Destroy(gameObject);
	}
}
