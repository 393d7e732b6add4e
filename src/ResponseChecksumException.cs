/*
 * Exception subclass with no added fields; any message is forwarded to the base class.
 */
using System;

/// <summary>
/// チェックサム作成に失敗した場合
/// </summary>
public class ResponseChecksumException : Exception
{
	public ResponseChecksumException ()
	{

	}
	
	public ResponseChecksumException (string msg):base(msg)
	{

	}
}
