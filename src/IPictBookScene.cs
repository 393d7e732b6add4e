/*
 * Base for picture-book scenes: subclasses implement the preload, fade-in and back-button hooks,
 * and initialize resets the load state that isLoading checks against LOADING.
 */
using UnityEngine;

/// <summary>
/// ゲームデータのインタフェースクラス
/// </summary>
public abstract class IPictBookScene : MonoBehaviour {
    protected enum LoadState
    {
		IDLE,	//!< 読み込みが完了した
        LOADING,	//!< 読み込み中
    }
	protected LoadState m_loadState;

    public abstract void preLoad( );
	public abstract void onFadeInComplete( );
	public abstract bool onBackButtonPressed( );


	public virtual void initialize ()
    {
        m_loadState = LoadState.IDLE;
    }

    public bool isLoading ()
    {
		return m_loadState == LoadState.LOADING;
    }
}
