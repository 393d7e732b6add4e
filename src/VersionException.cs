/*
 * Exception subclass with no added state; the optional message goes to the base class.
 */
using System;

public class VersionException : Exception
{
	public VersionException ()
	{

	}
	
	public VersionException (string msg):base(msg)
	{

	}
}
