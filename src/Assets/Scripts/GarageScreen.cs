/*
 * Shows the chosen racer model in the garage and sets three buttons to that racer's colour slots 0
 * to 2, taken from UserPurchases. The selected colour index is static, so it is shared by every
 * instance and survives screen changes.
 */
using UnityEngine;

public class GarageScreen : MenuScreen {
	
	public Transform[] RacerModels;
	private int currentRacer = 0;
	private static int currentColor = 0;
	
	public AnimatedButton firstColorButton;
	public AnimatedButton secondColorButton;
	public AnimatedButton thirdColorButton;
	
	public static int GetSelectedRacerColor() {
		return currentColor;
	}
	
	public static void SetSelectedRacerColor(int newColor) {
		currentColor = newColor;
	}

	// Use this for initialization
	void Start () {
		// Every model starts hidden; Show reveals only the selected one.
		for(int i = 0; i < RacerModels.Length; i++) {
			RacerModels[i].renderer.enabled = false;
		}
		base.Start();
	}
	
	public override void Hide() {
		for(int i = 0; i < RacerModels.Length; i++) {
			RacerModels[i].renderer.enabled = false;
		}
		base.Hide();
	}
	
	public override void Show() {
		// The model index comes from SelectVehicleScreen, while the colours come from
		// UserPurchases.Values.ActiveRacer.
		RacerModels[SelectVehicleScreen.GetCurrentRacer()].renderer.enabled = true;
		firstColorButton.SetColor(UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 0));
		secondColorButton.SetColor(UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 1));
		thirdColorButton.SetColor(UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 2));
		base.Show();
	}
}
