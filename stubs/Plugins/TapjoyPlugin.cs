// Stand-in for the Tapjoy plug-in (an ad and currency service), written from the game's calls: not
// rebuilt here. Connecting succeeds, the points balance starts at 0 and grows only by a test's own
// call, and there is no offer wall to show; it answers through its events at once.
using System;
using System.Collections.Generic;
using UnityEngine;

// The views the plug-in can close; this stand-in opens none.
public enum TapjoyViewType { }

public static class TapjoyPlugin
{
	static int points;
	static bool logging;

	public static Action connectCallSucceeded, connectCallFailed;
	public static Action<int> getTapPointsSucceeded, spendTapPointsSucceeded, tapPointsEarned;
	public static Action getTapPointsFailed, spendTapPointsFailed, awardTapPointsSucceeded, awardTapPointsFailed;
	public static Action showOffersFailed;
	public static Action<TapjoyViewType> viewClosed;

	public static void EnableLogging(bool enable)
	{
		logging = enable;
	}

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		RequestTapjoyConnect(appId, secretKey, null);
	}

	public static void RequestTapjoyConnect(string appId, string secretKey, Dictionary<string, string> flags)
	{
		Log("connected");
		connectCallSucceeded?.Invoke();
	}

	public static void GetTapPoints()
	{
		Log("balance " + points);
		getTapPointsSucceeded?.Invoke(points);
	}

	public static void ShowOffers()
	{
		Log("no offer wall here");
		showOffersFailed?.Invoke();
	}

	// Points earned elsewhere, as a test records them; no start, setting or scene calls this.
	public static void EarnTapPointsForTest(int amount)
	{
		points += amount;
		tapPointsEarned?.Invoke(amount);
	}

	static void Log(string message)
	{
		if (logging)
			Debug.Log("Tapjoy: " + message);
	}
}
