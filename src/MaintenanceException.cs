/*
 * Exception subclass with no added state; the optional message goes to the base class.
 */
using System;

public class MaintenanceException : Exception
{
	public MaintenanceException ()
	{

	}
	
	public MaintenanceException (string msg):base(msg)
	{

	}
}
