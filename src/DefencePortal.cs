/*
 * Sets up a scene whose character model gets an NPC texture, flags room info for loading and
 * starts outdoor dungeon music. Network loading reports success at once and runs the stored
 * callback once. The back, main and ranking buttons exit defence mode or switch scene, all sharing
 * one block flag.
 */
using UnityEngine;

public class DefencePortal : IDefenceScene
{
	[SerializeField]
	GameObject m_chara;
	/// <summary>
	/// Set by the first accepted button press and cleared only in Initialize, so later presses do
	/// nothing.
	/// </summary>
	bool m_isBlock;

	public DefencePortal()
	{
	}

	public override void Initialize()
	{
		m_isBlock = false;
		Texture2D charaTex = (Texture2D)Resources.Load("Textures/NPC/npc_guild001_2");
		m_chara.renderer.material.mainTexture = charaTex;
		EL_Singleton<GameManager>.GetInstance().IsLoadRoomInfo = true;

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.BGM.DungeonOutdoor);
	}

	public override void OnFadeInCompleted()
	{
	}

	public override void LoadNetworkData(System.Action act)
	{
		m_networkCallBack = act;
		RequestLoadData();
	}
	
	void RequestLoadData()
	{
		// Always passes 0, so the callback runs at once and the error path is skipped.
		LoadDataComplete(0);
	}
	
	void LoadDataComplete(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2,result,delegate(int _result)
			{
				// A dialog result of 1 retries the load; any other value goes to the fatal scene.
				if (_result == 1)
				{
					RequestLoadData();
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			});
			
			return;
		}
		if( m_networkCallBack != null )
		{
			m_networkCallBack();
			// Cleared after the call so it runs at most once.
			m_networkCallBack = null;
		}
	}

	void OnPressedBack(EX2D_Button button)
	{
		if (m_isBlock)
		{
			return;
		}
		
		m_isBlock = true;
		EL_Singleton<DefenceManager>.GetInstance().ExitDefenceScene();
	}
	void OnPressedMain(EX2D_Button btn)
	{
		if (m_isBlock)
		{
			return;
		}
		
		m_isBlock = true;
		EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.MAIN);
	}
	void OnPressedRules(EX2D_Button btn)
	{
		if (m_isBlock)
		{
			return;
		}
	}
	void OnPressedRanking(EX2D_Button btn)
	{
		if (m_isBlock)
		{
			return;
		}

		m_isBlock = true;
		EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.RANKING);
	}
}
