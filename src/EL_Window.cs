/*
 * A window whose open and close transitions are played by clips on the required Animation
 * component. Awake finds clips whose names end in None, Open, Idle or Close. Open and Close set
 * flags, play the clip and send OnOpen or OnClose to a resume object. Update polls until that clip
 * stops, then moves to Idle or None, sends OnOpened or OnClosed, and calls the FinishOpen or
 * FinishClose hook. The SetAnimation_ setters must come after Awake, which resets all four names.
 */
using UnityEngine;

/// <summary>
/// <para>
/// Animation Windowのクラス
/// </para>
/// </summary>
[RequireComponent(typeof(Animation))] public class EL_Window : MonoBehaviour
{
	public const string ANIMATION_SUFFIX_NONE	= "None";
	public const string ANIMATION_SUFFIX_OPEN	= "Open";
	public const string ANIMATION_SUFFIX_IDLE	= "Idle";
	public const string ANIMATION_SUFFIX_CLOSE	= "Close";
	
	private const string MESSAGE_ON_OPEN = "OnOpen";
	private const string MESSAGE_ON_OPEN_FINISH = "OnOpened";
	private const string MESSAGE_ON_CLOSE = "OnClose";
	private const string MESSAGE_ON_CLOSE_FINISH = "OnClosed";
	
	private Animation	mAnimation;

	private string	mAnimationName_None;
	private string	mAnimationName_Open;
	private string	mAnimationName_Idle;
	private string	mAnimationName_Close;
	
	/// <summary>
	/// Receiver of the SendMessage callbacks; kept until the close transition ends.
	/// </summary>
	private GameObject	mResumeObject;
	
	/// <summary>
	/// mIsOpen stays true through the close clip and turns false only when that clip has stopped.
	/// </summary>
	private bool	mIsOpen;
	private bool	mIsOpening;
	private bool	mIsClosing;

	/// <summary>
	/// Overrides the clip found by suffix in Awake; a null name makes PlayAnimation skip that
	/// state.
	/// </summary>
	public void SetAnimation_None(string iName)
	{
		mAnimationName_None = iName;
	}
	
	public void SetAnimation_Open(string iName)
	{
		mAnimationName_Open = iName;
	}
	
	public void SetAnimation_Idle(string iName)
	{
		mAnimationName_Idle = iName;
	}
	
	public void SetAnimation_Close(string iName)
	{
		mAnimationName_Close = iName;
	}
	
	public bool IsOpen()
	{
		return this.mIsOpen;
	}
	
	public bool IsOpening()
	{
		return this.mIsOpening;
	}
	
	public bool IsClosing()
	{
		return this.mIsClosing;
	}
	
	public virtual void Open(GameObject iResumeObject, bool iIsAnimation)
	{
		// A second Open is ignored, including while a close is still playing.
		if(this.mIsOpen)
		{
			return; // 二度開けない
		}
		
		this.mResumeObject = iResumeObject;
		
		this.mIsOpen = true;
		this.mIsOpening = true;

		this.PlayAnimation(this.mAnimationName_Open);
		
		// Without animation, the Open clip's time jumps to its length so it sits at its final
		// frame.
		if(iIsAnimation == false)
		{
			foreach(AnimationState tAnimationState in this.mAnimation)
			{
				if(tAnimationState.name == this.mAnimationName_Open)
				{
					tAnimationState.time = tAnimationState.length; // Open完了の位置をセット
				}
			}
		}
		
		this.CallbackMessage(MESSAGE_ON_OPEN);
		
		if(iIsAnimation == false)
		{
			// Update runs directly here so the finish step can run within this call instead of on
			// a later frame.
			this.Update(); // モーションガイドOFFは即開く為に一度Update
		}
	}
	
	/// <summary>
	/// Executing Close
	/// </summary>
	public void Close(GameObject iResumeObject, bool iIsAnimation)
	{
		// The resume object is replaced even if the Close below is ignored.
		this.mResumeObject = iResumeObject;
		
		this.Close(iIsAnimation);
	}
	
	public virtual void Close(bool iIsAnimation)
	{
		// Closing works only when fully open and idle, so a Close during the opening clip is
		// dropped, not queued.
		if(this.IsControl() == false)
		{
			return; // コントロール出来ない状態なら無視
		}

		this.mIsClosing = true;
		
		this.PlayAnimation(this.mAnimationName_Close);
		
		if(iIsAnimation == false)
		{
			foreach(AnimationState tAnimationState in this.mAnimation)
			{
				if(tAnimationState.name == this.mAnimationName_Close)
				{
					tAnimationState.time = tAnimationState.length; // Close完了の位置をセット
				}
			}
		}
		
		this.CallbackMessage(MESSAGE_ON_CLOSE);
		
		if(iIsAnimation == false)
		{
			this.Update(); // モーションガイドOFFは即閉じる為に一度Update
		}
	}
	
	public virtual bool IsControl()
	{
		return (this.mIsOpen == true && this.mIsOpening == false && this.mIsClosing == false);
	}

	protected virtual void FinishOpen()
	{
	}
	
	protected virtual void FinishClose()
	{
	}
	
	protected virtual void Awake()
	{
		this.mAnimation = this.GetComponent<Animation>();
		
		this.mAnimationName_None = null;
		this.mAnimationName_Open = null;
		this.mAnimationName_Idle = null;
		this.mAnimationName_Close = null;
		
		this.mResumeObject = null;
		
		this.mIsOpen = false;
		this.mIsOpening = false;
		this.mIsClosing = false;
		
		// If several clips share a suffix, the last one enumerated wins.
		foreach(AnimationState tAnimationState in this.mAnimation)
		{
			this.CheckAnimationName(ref this.mAnimationName_None, tAnimationState, ANIMATION_SUFFIX_NONE);
			this.CheckAnimationName(ref this.mAnimationName_Open, tAnimationState, ANIMATION_SUFFIX_OPEN);
			this.CheckAnimationName(ref this.mAnimationName_Idle, tAnimationState, ANIMATION_SUFFIX_IDLE);
			this.CheckAnimationName(ref this.mAnimationName_Close, tAnimationState, ANIMATION_SUFFIX_CLOSE);
		}
	}
	
	protected virtual void Start()
	{
		// Plays None only if Open was not already called before Start.
		if(this.mIsOpen == false)
		{
			this.PlayAnimation(this.mAnimationName_None);
		}
	}

	protected virtual void Update()
	{
		if(this.mIsOpen == false)
		{
			return; // 開いていないならUpdate()しない
		}
		
		// NOTE:オープン終了
		if(this.mIsOpening == true && this.mAnimation.IsPlaying(this.mAnimationName_Open) == false)
		{
			// Opening ends when the Open clip is no longer playing; the window then loops Idle
			// before notifying.
			this.mIsOpening = false;

			this.PlayAnimation(this.mAnimationName_Idle);
			
			this.CallbackMessage(MESSAGE_ON_OPEN_FINISH);
			this.FinishOpen();
		}

		// NOTE:クローズ終了
		if(this.mIsClosing == true && this.mAnimation.IsPlaying(this.mAnimationName_Close) == false)
		{
			// Both flags drop together, so IsControl is false and a new Open is allowed.
			this.mIsClosing = false;
			this.mIsOpen = false;

			this.PlayAnimation(this.mAnimationName_None);

			this.CallbackMessage(MESSAGE_ON_CLOSE_FINISH);
			this.FinishClose();
			
			// Cleared only after OnClosed and FinishClose, so the resume object still gets the
			// final message.
			this.mResumeObject = null;
		}
	}

	protected void CallbackMessage(string iFunction)
	{
		this.CallbackMessage(iFunction, this);
	}

	protected void CallbackMessage(string iFunction, object iParameter)
	{
		// With no resume object, messages are skipped; DontRequireReceiver also keeps a missing
		// method from logging an error.
		if(this.mResumeObject == null)
		{
			return;
		}

		this.mResumeObject.SendMessage(iFunction, iParameter, SendMessageOptions.DontRequireReceiver);
	}
	
	private void PlayAnimation(string iName)
	{
		// A null name (no clip with that suffix) plays nothing.
		if(iName == null)
		{
			return;
		}
		
		this.mAnimation.Play(iName);
	}
	
	private void CheckAnimationName(ref string oName, AnimationState iTarget, string iSuffix)
	{
		string tName = iTarget.name;
		
		if(tName.Length < iSuffix.Length)
		{
			return;
		}
		
		// For a clip named WinOpen and suffix Open, length 7 is at least 4 and Substring(3) is
		// Open, so it matches.
		if(tName.Substring(tName.Length - iSuffix.Length) != iSuffix)
		{
			return;
		}
		
		oName = iTarget.name;
	}
}
