/*
 * Exception subclass that passes an optional message to the base class.
 */
using System;

public class CacheException : Exception
{
	public CacheException ()
	{

	}
	
	public CacheException (string msg):base(msg)
	{

	}
}
