/*
 * Plays every event file in the CSV/Event resources folder in turn through the talk system, with
 * text and command skipping on. OnGUI shows the current file name and its position. Each file
 * waits for the talk system's completion callback before moving on, and the caller's handler runs
 * after the last file.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class TalkEventCheck : MonoBehaviour {

	private string m_FileName;
	private string m_Page;

	void OnGUI() 
	{
		GUI.Label (new Rect (0, 10, 100, 100), m_FileName ?? string.Empty);
		GUI.Label (new Rect (0, 20, 100, 100), m_Page ?? string.Empty);
	}

	public void Open( System.Action onCompleteHandle )
	{
		StartCoroutine( PlayAll( onCompleteHandle ) );
	}

	// プレイ
	private IEnumerator PlayAll( System.Action onCompleteHandle )
	{
		// This path is resolved against the process's working directory.
		string dir = System.IO.Directory.GetCurrentDirectory() + "/Assets/Resources/CSV/Event/";
		string[] paths = System.IO.Directory.GetFiles(dir);

		for( int i=0; i<paths.Length; i++ )
		{
			var path = paths[i];

			// The .meta entries are skipped, but they still count in i and paths.Length, so the
			// shown page includes them. For example, three events and three meta files show "0/6".
			if( Path.GetExtension(path) == ".meta" )
			{
				continue;
			}


			m_Page = i + "/" + paths.Length;
			m_FileName = System.IO.Path.GetFileNameWithoutExtension(path);
			
			var instance = Instantiate( Resources.Load( "Prefabs/Talk/Talk" ) ) as GameObject;
			instance.transform.parent = transform;
			instance.transform.localPosition = new Vector3( 0,0,-410 );
			instance.GetComponent<TalkManager>().DebugAutoTextSkip = true;
			instance.GetComponent<TalkManager>().DebugEventCommandSkip = true;
			
			// アクティブに
			var isDone = false;
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.BGM.Main );
			EL_Singleton<TalkManager>.GetInstance().Open( m_FileName,this.gameObject,() =>
			                 {                                                             
				isDone = true;                                                 
			},true );
			
			// 終わるまで待つ
			while( isDone == false )
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// コールバック
		if( onCompleteHandle != null )
		{
			onCompleteHandle();
			onCompleteHandle = null;
		}
	}
}
