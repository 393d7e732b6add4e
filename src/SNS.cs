using UnityEngine;
using System;

/// <summary>
/// Posting to social apps.
/// </summary>
public class SNS
{
	public static class Line
	{
		// LINE's URL scheme opens the app with the message ready to send.
		public static void PostMessage(string message)
		{
			Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(message));
		}
	}
}
