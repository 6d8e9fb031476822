/*
 * Mirrors the player's Tapjoy point balance and connection state through the ICurrencyManager
 * properties. Awake subscribes handlers to the plugin's static events, and OnDisable removes them.
 * Start connects on Android or iOS and asks for the balance. Results arrive later through the
 * handlers. These set Credits from reported totals, add earned points, or fetch the balance again
 * after an award or a closed view. Failures to spend, award or show offers appear as a menu
 * pop-up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TapjoyCurrencyManager: Indestructible<TapjoyCurrencyManager>, ICurrencyManager
{
	#region ICurrencyManager implementation

	/// <summary>
	/// Null until the connect call answers, then true on success or false on failure.
	/// </summary>
	public bool? Ready {
		get;
		private set;
	}

	public int Credits {
		get;
		private set;
	}
	
	#endregion

	void Awake() {
		// Subscribing in Awake means the handlers are in place before Start sends the first plugin
		// requests.
		Credits = 0;
		Ready = null;
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
		TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded; 
		TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;
		TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded; 
		TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;
		TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded; 
		TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;
		TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;
		TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
		TapjoyPlugin.viewClosed += HandleTapjoyPluginviewClosed;
	}
	
	void OnDisable() {
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
		TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded; 
		TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;
		TapjoyPlugin.spendTapPointsSucceeded -= HandleSpendTapPointsSucceeded; 
		TapjoyPlugin.spendTapPointsFailed -= HandleSpendTapPointsFailed;
		TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded; 
		TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;
		TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;
		TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;
		TapjoyPlugin.viewClosed -= HandleTapjoyPluginviewClosed;
	}

	// Use this for initialization
	void Start () {
		if( Application.platform == RuntimePlatform.Android ) {
			// Attaches this thread to the Java VM before the plugin makes its Android calls.
			AndroidJNI.AttachCurrentThread();
		}
		
		TapjoyPlugin.EnableLogging( true );
		
		if( Application.platform == RuntimePlatform.Android ) {
			TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
		} else if( Application.platform == RuntimePlatform.IPhonePlayer ) {
			Dictionary<string, string> flags = new Dictionary<string, string>();
			flags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
			TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY", flags);
		}
		
		// Sent on every platform; on platforms other than Android and iOS, no connect request
		// comes before it.
		TapjoyPlugin.GetTapPoints();

		base.Start();
	}
	
	public void UpdateCredits() {
		TapjoyPlugin.GetTapPoints();
	}
	
	public void ShowOffers() {
		TapjoyPlugin.ShowOffers();
	}
	
	private void HandleTapjoyConnectSuccess() {
		Ready = true;
	}

	private void HandleTapjoyConnectFailed() {
		Ready = false;
	}

	private void HandleGetTapPointsSucceeded(int totalPoints) {
		Credits = totalPoints;
	}

	private void HandleGetTapPointsFailed() {
		// A failed fetch reports zero credits instead of keeping the previous balance.
		Credits = 0;
	}

	private void HandleSpendTapPointsSucceeded(int totalPoints) {
		Credits = totalPoints;
	}

	private void HandleSpendTapPointsFailed() {
		Menu.Instance.ShowPopUp( "There was an error with the last Action.\n           Please try again." );
	}

	private void HandleAwardTapPointsSucceeded() {
		TapjoyPlugin.GetTapPoints();
	}

	private void HandleAwardTapPointsFailed() {
		Menu.Instance.ShowPopUp( "There was an error with the last Action.\n           Please try again." );
	}

	private void HandleTapPointsEarned(int pointsAdded) {
		// Adds the reported difference to the cached balance without fetching it again.
		Credits += pointsAdded;
	}

	private void HandleShowOffersFailed() {
		Menu.Instance.ShowPopUp( "There was an error with the last Action.\n           Please try again." );
	}

	private void HandleTapjoyPluginviewClosed(TapjoyViewType obj) {
		TapjoyPlugin.GetTapPoints();
	}
}
