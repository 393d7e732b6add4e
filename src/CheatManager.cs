using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Developer cheat tool; not in the game's scenes, so callers find none. Quest starts clear its list of logs to send.
/// </summary>
public class CheatManager : EL_Singleton<CheatManager>
{
	private List<string> sendLogList = new List<string>();

	protected override void Initialize(){
	}

	public void SendLogListClear()
	{
		sendLogList.Clear();
	}
}
