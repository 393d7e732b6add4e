/*
 * Exception whose message is an image name; it also stores the name and a settable
 * RequestImageAction field.
 */
using System;

public class ImageNotFoundException : Exception
{
	private string imgName;
	public  RequestImageAction action;

	public ImageNotFoundException ()
	{
	}
	
	public ImageNotFoundException (string imgName) : base(imgName)
	{
		this.imgName=imgName;
	}
		
	
}
