/*
 * Exception whose message is an image name; it also keeps that name and a public
 * RequestImageAction slot.
 */
using System;

public class DummyImageException : Exception
{
	private string imgName;
	public RequestImageAction action;

	public DummyImageException ()
	{
	}
	
	public DummyImageException (string imgName) : base(imgName)
	{
		this.imgName = imgName;
	}
}
