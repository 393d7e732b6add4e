/*
 * Exception subclass with no extra state; any message is passed to the base class.
 */
using System;

/// <summary>
/// 暗号解除に失敗した場合
/// </summary>
public class DecryptException : Exception
{
	public DecryptException ()
	{
	}
	
	public DecryptException (string msg) : base(msg)
	{
	}
}
