// Stands in for the Umeng Analytics Unity SDK: each report is logged as a line instead of being sent.
using UnityEngine;

namespace Umeng
{
	public static class GA
	{
		public enum PaySource { Paypal = 8 }

		public static void Buy(string item, int amount, double price) { Debug.Log("Umeng GA.Buy " + item + " x" + amount + " price " + price); }
		public static void Pay(double cash, PaySource source, double coin) { Debug.Log("Umeng GA.Pay " + cash + " " + source + " coin " + coin); }
		public static void StartLevel(string level) { Debug.Log("Umeng GA.StartLevel " + level); }
		public static void FinishLevel(string level) { Debug.Log("Umeng GA.FinishLevel " + level); }
		public static void SetUserLevel(string level) { Debug.Log("Umeng GA.SetUserLevel " + level); }
	}

	public static class Analytics
	{
		public static void Event(string eventId) { Debug.Log("Umeng Analytics.Event " + eventId); }
		public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Debug.Log("Umeng Analytics.Start channel " + channelId); }
		// The SDK's own debug output; the stand-in has none to switch.
		public static void SetLogEnabled(bool value) { }
	}
}
