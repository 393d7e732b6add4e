/*
 * Base for defence scenes: subclasses must supply Initialize and may override the finalize,
 * fade-in and network-loading hooks.
 */
using System;
using UnityEngine;

public abstract class IDefenceScene : MonoBehaviour
{
	protected Action m_networkCallBack;

	abstract public void Initialize();

	public virtual void FinalizeScene() {

	}

	public virtual void OnFadeInCompleted() {

	}

	/// <summary>
	/// ネットワークを開始。
	/// </summary>
	/// <param name="act">Act.</param>
	public virtual void LoadNetworkData(Action act) {
		if( act != null ) {
			act();
		}
	}
}
