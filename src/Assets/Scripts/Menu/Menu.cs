/*
 * Builds and runs the main-scene menu. Start collects every child MenuScreen, picks the Main or
 * InGame one as active, syncs toggle labels with Settings, scales shared GUI styles to the
 * resolution and publishes itself as Instance. Each frame, Update turns a fresh mouse-down into a
 * press on the active screen and dispatches on the button's Action: it switches pages through
 * ShowScreen, flips settings or forwards to the vehicle selection screen. back maps each page to
 * its parent. ShowPopUp hides the active screen until OnGUI's OK button shows it again.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
	protected const string BGM_On = "Music: On";
	protected const string BGM_Off = "Music: Off";
	protected const string SFX_On = "Effects: On";
	protected const string SFX_Off = "Effects: Off";
	protected const string Controls_Tilt = "Controls: Tilt";
	protected const string Controls_Touch = "Controls: Touch";
	protected const string NameChange = "Change Name";
	
	/// <summary>
	/// Every MenuScreen under this object, collected once in Start; ShowScreen and back can only
	/// reach screens in this array.
	/// </summary>
	protected MenuScreen[] screens;
	protected MenuScreen activeScreen;
	/// <summary>
	/// Holds the pointer position of a press only for the frame it is handled; Update nulls it at
	/// the end so each press acts once.
	/// </summary>
	protected Vector2 ? lastTouch;
	protected string popUpMessage;
	protected bool showPopUp;
	protected Vector2 screenSize;

	public Texture PopUpTexture;
	protected AsyncOperation levelLoader;

	/// <summary>
	/// Set in Start so other screens, such as the name change screen, can call ShowScreen without a
	/// reference; it points to the last Menu whose Start ran.
	/// </summary>
	public static Menu Instance;
	
	private bool touchIsDown;
	
	public ScreenType ActiveScreenType {
		get {
			// A Unity object that is unassigned or destroyed tests false, so before Start, or with
			// no matching screen, this reports None.
			if(activeScreen) return activeScreen.Type;
			else return ScreenType.None;
		}
	}
	
	protected void Start()
	{
		Instance	= this;
		
		Screen.sleepTimeout	= SleepTimeout.NeverSleep;
		
		// If several children are Main or InGame, the last one found becomes active.
		screens	= GetComponentsInChildren<MenuScreen>();
		for(int i = 0; i < screens.GetLength(0); i++)
		{
			if(screens[i].Type == ScreenType.Main || screens[i].Type == ScreenType.InGame)
				activeScreen	= screens[i];
		}
		
		showPopUp	= false;
		popUpMessage	= string.Empty;
		
		screenSize	= new Vector2(Screen.width, Screen.height);
		
		// Restores the normal time scale and physics step from Settings, so a scale changed
		// elsewhere does not carry into the menu.
		Time.timeScale	= Indestructible<Settings>.Instance.DefaultTimeScale;
		Time.fixedDeltaTime	= Indestructible<Settings>.Instance.DefaultFixedDeltaTime;
		
		// Update the toggle buttons with the correct state information
		for(int i = 0; i < screens.GetLength(0); i++)
		{
			AnimatedButton[] buttons	= screens[i].GetComponentsInChildren<AnimatedButton>();
			for(int j = 0; j < buttons.Length; j++)
			{
				// Each label mirrors the stored setting, so the first press of a toggle flips it
				// to the opposite of what is shown.
				if(buttons[j].Action == ButtonType.BGMToggle)
					buttons[j].SetText(Indestructible<Settings>.Instance.UseBGM ? BGM_On : BGM_Off);
				if(buttons[j].Action == ButtonType.SFXToggle)
					buttons[j].SetText(Indestructible<Settings>.Instance.UseSFX ? SFX_On : SFX_Off);
				if(buttons[j].Action == ButtonType.TiltToggle)
					buttons[j].SetText(Indestructible<Settings>.Instance.UseTiltControl ? Controls_Tilt : Controls_Touch);
			}
		}
		
		adaptToScreenResolution();
		//Google Play key
		string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		GoogleIAB.init(base64EncodedPublicKey);
		
		// Closes the loading overlay now that the menu is ready; background music is switched on
		// only if it is enabled.
		LoadingScreen.Singleton.Close();
		if(Indestructible<Settings>.Instance.UseBGM)
			Indestructible<AudioManager>.Instance.SwitchBGM(false);

		// Makes the first Update switch to the Main screen.
		logoShown = false;
	}
	
	/// <summary>
	/// Hides the current screen, picks the last screen of the requested type and shows it. If no
	/// screen has that type, activeScreen stays the same and is simply shown again. activeScreen
	/// must already be set, because Hide is called on it without a check.
	/// </summary>
	public void ShowScreen(ScreenType newScreen)
	{
		activeScreen.Hide();
		for(int i = 0; i < screens.GetLength(0); i++)
		{
			if(screens[i].Type == newScreen)
				activeScreen	= screens[i];
		}
		activeScreen.Show();
	}

	/// <summary>
	/// Sizes shared GUI styles as fractions of the screen so text keeps its proportion across
	/// resolutions, and each cast truncates. At 1920 by 1080 the in-game button font is 1080 × 0.07
	/// = 75.6, stored as 75. Shop titles get 60 and descriptions 39. The money label is pushed 150
	/// pixels right, and badge padding is 38.
	/// </summary>
	private void adaptToScreenResolution()
	{
		Indestructible<Globals>.Instance.IngameButtonStyle.fontSize	= (int)(Screen.height * 0.07);
		Indestructible<Globals>.Instance.ShopItemDescription.fontSize	= (int)(Screen.height * 0.037);
		Indestructible<Globals>.Instance.ShopItemDescription.padding.left	= (int)(Screen.width * 0.010417);
		Indestructible<Globals>.Instance.ShopItemDescription.padding.right	= (int)(Screen.width * 0.010417);
		Indestructible<Globals>.Instance.ShopBuyButton.fontSize	= (int)(Screen.height * 0.037);
		Indestructible<Globals>.Instance.ShopItemTitle.fontSize	= (int)(Screen.height * 0.0556);
		Indestructible<Globals>.Instance.ShopItemPrice.fontSize	= (int)(Screen.height * 0.0556);
		Indestructible<Globals>.Instance.ShopDialog.fontSize	= (int)(Screen.height * 0.0556);
		Indestructible<Globals>.Instance.ShopDialogCaption.fontSize	= (int)(Screen.height * 0.0556);
		Indestructible<Globals>.Instance.ShopBuyMoneyLabel.fontSize	= (int)(Screen.height * 0.037);
		Indestructible<Globals>.Instance.ShopBuyMoneyLabel.contentOffset	= new Vector2(0.078125f * Screen.width, 0f);
		Indestructible<Globals>.Instance.ObjectiveDescription.fontSize	= (int)(Screen.height * 0.04f);
		Indestructible<Globals>.Instance.BadgeLabel.fontSize	= (int)(Screen.height * 0.06f);
		Indestructible<Globals>.Instance.BadgeLabel.padding.right	= (int)(0.02f * Screen.width);
		Indestructible<Globals>.Instance.FailedLabel.fontSize	= (int)(Screen.height * 0.06f);
		Indestructible<Globals>.Instance.FailedLabel.padding.right	= (int)(0.02f * Screen.width);
	}
	
	private void OnGUI()
	{
		if(levelLoader != null)
		{
		}
		
		// Draws the popup window and, when pressed, calls back to the original MenuScreen
		if(showPopUp)
		{
			// Layout uses screenSize from Start. The backdrop covers the middle 60% in each
			// direction. The message fills the middle third of the width between a quarter and
			// half height, and the OK button sits below it between half and three quarters height.
			GUI.DrawTexture(new Rect(0.2f * screenSize.x, 0.2f * screenSize.y, 0.6f * screenSize.x, 0.6f * screenSize.y), PopUpTexture);
			GUI.Label(new Rect(screenSize.x / 3, screenSize.y / 4, screenSize.x / 3, screenSize.y / 4), popUpMessage, Indestructible<Globals>.Instance.PopUpStyle);
			if(GUI.Button(new Rect(screenSize.x / 3, screenSize.y / 2, screenSize.x / 3, screenSize.y / 4), "OK", Indestructible<Globals>.Instance.PopUpStyle))
			{
				// Closing the popup shows again the screen that ShowPopUp hid.
				showPopUp	= false;
				activeScreen.Show();
			}
		}
	}
	
	private bool logoShown;
	
	private void Update()
	{
		if(!logoShown)
		{
			// Runs once, on the first frame. ShowScreen first hides the screen picked in Start,
			// then shows Main.
			ShowScreen(ScreenType.Main);
			logoShown = true;
		}
		
		// Escape is also what Unity reports for the Android back key, so both step back a page.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			back();
		}
		
		// Only the frame the button goes down gets past this block. On every other frame
		// touchIsDown is cleared and Update returns before any button handling, though the Escape
		// check above still runs.
		if (Input.GetMouseButtonDown(0)) {
			if(!touchIsDown)	{
				touchIsDown = true;
				lastTouch = (Vector2)Input.mousePosition;
			}
		}
		else
		{
			touchIsDown = false;
			return;
		}
		
		// PressedButton returns the first button on the active screen that reports a touch, or
		// null, which tests false here. Each case below calls it again rather than reusing the
		// result.
		if(activeScreen && lastTouch.HasValue && activeScreen.PressedButton(lastTouch.Value))
		{
			Indestructible<AudioManager>.Instance.PlaySFX(SFX.ButtonEffect);
			switch(activeScreen.PressedButton(lastTouch.Value).Action)
			{
				// An action with no case below logs an error and pauses the editor player.
				default:
					Debug.LogError("Wrong MenuScreen in MainScene: " + activeScreen.PressedButton(lastTouch.Value));
					Debug.Break();
					break;
				
				case ButtonType.None:
					break;
				
				case ButtonType.NextVehicle:
					for(int i = 0; i < screens.Length; i++)
					{
						if(screens[i].Type == ScreenType.VehicleSelection)
							((SelectVehicleScreen)screens[i]).NextRacer();
					}
					break;
				
				case ButtonType.PreviousVehicle:
					for(int i = 0; i < screens.Length; i++)
					{
						if(screens[i].Type == ScreenType.VehicleSelection)
							((SelectVehicleScreen)screens[i]).PreviousRacer();
					}
					break;
				
				case ButtonType.Audio:
					ShowScreen(ScreenType.Audio);
					break;
				
				case ButtonType.Controls:
					ShowScreen(ScreenType.Controls);
					break;
				
				// A race starts only if the shown racer has enough badges; the screen is hidden
				// before the loading screen takes over.
				case ButtonType.BeginRace:
					if( SelectVehicleScreen.QuerySelectedRacerAvailable() )
					{
						activeScreen.Hide();
						LoadingScreen.Singleton.TransitionToGame();
					}
					break;
				
				case ButtonType.Play:
					ShowScreen(ScreenType.VehicleSelection);
					break;
				
				case ButtonType.Settings:
					ShowScreen(ScreenType.Settings);
					break;
				
				case ButtonType.Highscore:
					ShowScreen(ScreenType.Highscore);
					break;
				
				// The three colour cases differ only in the slot, 0, 1 or 2, passed to the garage
				// screen after the colour screen opens; a locked racer opens nothing.
				case ButtonType.SelectFirstColor:
					if( SelectVehicleScreen.QuerySelectedRacerAvailable() )
					{
						ShowScreen(ScreenType.ColorScreen);
						GarageScreen.SetSelectedRacerColor(0);
					}
					break;
				
				case ButtonType.SelectSecondColor:
					if( SelectVehicleScreen.QuerySelectedRacerAvailable() )
					{
						ShowScreen(ScreenType.ColorScreen);
						GarageScreen.SetSelectedRacerColor(1);
					}
					break;
					
				case ButtonType.SelectThirdColor:
					if( SelectVehicleScreen.QuerySelectedRacerAvailable() )
					{
						ShowScreen(ScreenType.ColorScreen);
						GarageScreen.SetSelectedRacerColor(2);
					}
					break;
				
				case ButtonType.Back:
					back();
					break;
				
				case ButtonType.BackToMain:
					ShowScreen(ScreenType.Main);
					break;
				
				// Each toggle flips the stored setting and relabels the pressed button with the
				// same strings Start used.
				case ButtonType.BGMToggle:
					Indestructible<Settings>.Instance.UseBGM = !Indestructible<Settings>.Instance.UseBGM;
					activeScreen.PressedButton(lastTouch.Value).SetText(Indestructible<Settings>.Instance.UseBGM ? BGM_On : BGM_Off);
					break;
				
				case ButtonType.SFXToggle:
					Indestructible<Settings>.Instance.UseSFX = !Indestructible<Settings>.Instance.UseSFX;
					activeScreen.PressedButton(lastTouch.Value).SetText(Indestructible<Settings>.Instance.UseSFX ? SFX_On : SFX_Off);
					break;
					
				case ButtonType.TiltToggle:
					Indestructible<Settings>.Instance.UseTiltControl = !Indestructible<Settings>.Instance.UseTiltControl;
					activeScreen.PressedButton(lastTouch.Value).SetText(Indestructible<Settings>.Instance.UseTiltControl ? Controls_Tilt : Controls_Touch);
					break;
				
				case ButtonType.Calibrate:
					// Stores the current sideways tilt as the neutral value; back then returns
					// from the calibration screen to Controls.
					Indestructible<Settings>.Instance.CalibrationValue = Input.acceleration.x;
					back();
					break;
					
				case ButtonType.Shop:
					ShowScreen(ScreenType.Shop);
					break;
				
				case ButtonType.GetCredits:
					ShowScreen(ScreenType.GetCreditsScreen);
					break;
				
				case ButtonType.ShowOffers:
					Indestructible<TapjoyCurrencyManager>.Instance.ShowOffers();
					break;
				
				case ButtonType.Garage:
					ShowScreen(ScreenType.Garage);
					break;
					
				case ButtonType.ChangeName:
					ShowScreen(ScreenType.ChangeNameScreen);
					break;
				
				case ButtonType.CalibrateSettings:
					ShowScreen(ScreenType.CalibrationScreen);
					break;
				case ButtonType.Color:
					// A colour applies only if the colour screen reports it unlocked. It is saved
					// for the current racer and slot, copied onto the model in the vehicle
					// selection screen, and back then returns to VehicleSelection.
					if(ColorScreen.Instance.QueryColorUnlocked(activeScreen.PressedButton(lastTouch.Value)))
					{
						UserPurchases.SetColorForRacer(SelectVehicleScreen.GetCurrentRacer(), GarageScreen.GetSelectedRacerColor(), activeScreen.PressedButton(lastTouch.Value).guiTexture.color);
						for(int i = 0; i < screens.Length; i++)
						{
							if(screens[i].Type == ScreenType.VehicleSelection)
							{
								((SelectVehicleScreen)screens[i]).SetRacerColor(GarageScreen.GetSelectedRacerColor(), 
									activeScreen.PressedButton(lastTouch.Value).guiTexture.color);
							}
						}
						back();
					}
					break;
			}
		}
		
		// Clears the press so it is handled only once.
		lastTouch	= null;
	}
	
	/// <summary>
	/// Goes to the previous menu screen.
	/// </summary>
	private void back()
	{
		if(activeScreen)
		{
			// Screens with no case, such as Audio and Controls, fall to Settings, and Main quits
			// the application. The in-game types count as errors, because this menu only handles
			// the main scene.
			switch(activeScreen.Type)
			{
				default:
					ShowScreen(ScreenType.Settings);
					break;
				
				case ScreenType.Shop:
					ShowScreen(ScreenType.VehicleSelection);
					break;
				
				case ScreenType.GetCreditsScreen:
					ShowScreen(ScreenType.Shop);
					break;
				
				case ScreenType.VehicleSelection:
					ShowScreen(ScreenType.Main);
					break;
				
				case ScreenType.Settings:
				case ScreenType.Highscore:
					ShowScreen(ScreenType.Main);
					break;
				
				case ScreenType.CalibrationScreen:
					ShowScreen(ScreenType.Controls);
					break;
				
				case ScreenType.Main:
					Application.Quit();
					break;
				
				case ScreenType.Garage:
					ShowScreen(ScreenType.VehicleSelection);
					break;
				
				case ScreenType.ColorScreen:
					ShowScreen(ScreenType.VehicleSelection);
					break;
				
				case ScreenType.ChangeNameScreen:
					ShowScreen(ScreenType.Settings);
					break;
				
				case ScreenType.InGame:
				case ScreenType.InGamePause:
				case ScreenType.InGameSettings:
				case ScreenType.InGameControls:
				case ScreenType.InGameAudio:
				case ScreenType.GameOver:
					Debug.LogError("Wrong ScreenType in MainScene: " + activeScreen.Type);
					Debug.Break();
					break;
			}
		}
	}

	/// <summary>
	/// Starts an asynchronous load only when no level is already loading, and keeps the operation
	/// in levelLoader.
	/// </summary>
	protected void loadScene(string scene)
	{
		if(!Application.isLoadingLevel)
		{
			levelLoader	= Application.LoadLevelAsync(scene);
		}
	}
	
	/// <summary>
	/// Hides the active screen so its buttons are gone while OnGUI draws the message; activeScreen
	/// must not be null.
	/// </summary>
	public void ShowPopUp(string message)
	{
		activeScreen.Hide();
		
		popUpMessage	= message;
		showPopUp	= true;
	}
}
