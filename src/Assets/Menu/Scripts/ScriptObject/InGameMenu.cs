/*
 * Runs the in-game menu on top of the Menu base: it starts background music if enabled, turns each
 * new touch or left click into a button press on the active screen, and maps Escape to a back step
 * chosen by the current screen. Pausing is a toggle that zeroes Time.timeScale and saves the
 * previous time values, so each pause() that stops time must be matched by one that restores them.
 * Returning to the menu or restarting goes through the LoadingScreen singleton, with the InGame
 * screen shown while it loads.
 */
using System;
using UnityEngine;

using AssemblyCSharp;

public class InGameMenu : Menu {
	private bool paused = false;
	
	/// <summary>
	/// Time values saved when pausing and written back when resuming.
	/// </summary>
	private float previousTimeScale, previousFixedDeltaTime;
	
	public static InGameMenu Instance;
	
	// -----------------
	void Start () {
		base.Start ();
		
		Instance = this;
		
		// Start BGM, if active
		if (Indestructible<Settings>.Instance.UseBGM) {
			Indestructible<AudioManager>.Instance.RandomizeBGM();
			Indestructible<AudioManager>.Instance.SwitchBGM(true);
		}
	}

	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)){
			back();
		}
		
		// Handle only one touch per frame
		if (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
			// A touch wins over a mouse click; a frame with neither returns early.
			lastTouch = Input.GetTouch(0).position;
		}
		else if (Input.GetMouseButtonDown(0)) {
			lastTouch = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}
		else {
			return;
		}
		
		// Proceeds only if the active screen reports a button under the point; the same lookup is
		// repeated for the switch and for relabelling toggles.
		if (activeScreen && lastTouch.HasValue && activeScreen.PressedButton(lastTouch.Value)) {
			
			Indestructible<AudioManager>.Instance.PlaySFX(SFX.ButtonEffect);
			
			switch (activeScreen.PressedButton(lastTouch.Value).Action) {
				// Shop and any unlisted action are logged as errors and pause the editor through
				// Debug.Break.
				case ButtonType.Shop:
				default:
					Debug.LogError("Wrong MenuScreen InGame: " + activeScreen.PressedButton(lastTouch.Value));
					Debug.Break();
					break;
				
				case ButtonType.None:
					break;
				
				case ButtonType.Back:
					back();
					break;
				
				case ButtonType.BackToMain:	
					// Purchases are saved before the menu scene loads.
					UserPurchases.Save();
					ShowScreen(ScreenType.InGame);
					LoadingScreen.Singleton.TransitionToMenu();
					break;
				
				case ButtonType.Restart:
					ShowScreen(ScreenType.InGame);
					LoadingScreen.Singleton.TransitionToGame();
					break;
				
				case ButtonType.Pause:
					// From a running game this toggle stops time.
					pause();
					
					// Mute EngineSound
					Indestructible<AudioManager>.Instance.SwitchEngineSound(false);
				
					if(Indestructible<Settings>.Instance.UseBGM) {
						Indestructible<AudioManager>.Instance.PauseBGM();
					}
					ShowScreen(ScreenType.InGamePause);
					break;
				
				case ButtonType.Resume:
					// This second toggle restores the saved time scale.
					pause();
					
					// Unmute Engine
					Indestructible<AudioManager>.Instance.SwitchEngineSound(true);
					
					if(Indestructible<Settings>.Instance.UseBGM) {
						Indestructible<AudioManager>.Instance.SwitchBGM(true);
					}
					ShowScreen(ScreenType.InGame);
					break;
				
				// Settings
				case ButtonType.InGameSettings:
					ShowScreen(ScreenType.InGameSettings);
					break;
				
				case ButtonType.InGameAudio:
					ShowScreen(ScreenType.InGameAudio);
					break;
				
				case ButtonType.InGameControls:
					ShowScreen(ScreenType.InGameControls);
					break;
				
				case ButtonType.BGMToggle:
					Indestructible<Settings>.Instance.UseBGM = !Indestructible<Settings>.Instance.UseBGM;
					// The button label follows the new setting value.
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
					// Stores the current sideways tilt as the neutral position.
					Indestructible<Settings>.Instance.CalibrationValue = Input.acceleration.x;
					break;
			}
		}
		
		// Cleared so this press is not handled again.
		lastTouch = null;
	}
	
	// ----------------------------------------
	
	void resetTimescale()
	{
		Debug.Log("Setting default time");
		
		// Sets the default time values from Settings regardless of the pause state.
		Time.timeScale = Indestructible<Settings>.Instance.DefaultTimeScale;
		Time.fixedDeltaTime = Indestructible<Settings>.Instance.DefaultFixedDeltaTime;
	}
	
	/// <summary>
	/// Time is reset first because Time.timeScale carries over between scenes, so a paused game
	/// would otherwise open the next scene frozen.
	/// </summary>
	protected void loadScene(String scene) {
		resetTimescale();
		base.loadScene (scene);
	}
	
	private void back() {
		if (activeScreen) {
			switch (activeScreen.Type) {
			// Unused
			case ScreenType.VehicleSelection:
			case ScreenType.Shop:
			default:
				Debug.LogError("Wrong ScreenType InGame: " + activeScreen.Type);
				Debug.Break();
				break;
			
			case ScreenType.InGamePause:
				// Escape on the pause screen resumes, like the Resume button.
				pause();
				
				// Unmute BGM
				if(Indestructible<Settings>.Instance.UseBGM) {
					Indestructible<AudioManager>.Instance.SwitchBGM(true);
				}
				// Unmute EngineSound
				Indestructible<AudioManager>.Instance.SwitchEngineSound(true);
				
				ShowScreen(ScreenType.InGame);
				break;
			
			case ScreenType.InGameSettings:
				ShowScreen(ScreenType.InGamePause);
				break;
			case ScreenType.InGameControls:
			case ScreenType.InGameAudio:
				ShowScreen(ScreenType.InGameSettings);
				break;
			
			case ScreenType.Main:		
				Application.Quit();
				break;
		
			case ScreenType.InGame:
				// Escape during play pauses, like the Pause button.
				pause();
				Indestructible<AudioManager>.Instance.SwitchEngineSound(false);
				if(Indestructible<Settings>.Instance.UseBGM) {
					Indestructible<AudioManager>.Instance.PauseBGM();
				}
				ShowScreen(ScreenType.InGamePause);
				break;
			
			case ScreenType.GameOver:
				ShowScreen(ScreenType.InGame);
				LoadingScreen.Singleton.TransitionToMenu();
				break;
			}
		}
	}
	
	/// <summary>
	/// On pausing, saves the current timeScale and fixedDeltaTime, sets timeScale to 0 and
	/// fixedDeltaTime to the default; on resuming, writes the saved pair back. e.g. pausing during
	/// slow motion at 0.5 stores 0.5, and resuming returns to 0.5.
	/// </summary>
	private void pause() {
		paused = !paused;
		
		previousTimeScale = paused ? Time.timeScale : previousTimeScale;
		previousFixedDeltaTime = paused ? Time.fixedDeltaTime : previousFixedDeltaTime;
		
		Time.timeScale = paused   ?	0 : previousTimeScale;
		Time.fixedDeltaTime = paused ? Indestructible<Settings>.Instance.DefaultFixedDeltaTime : previousFixedDeltaTime;
	}
	
	public void ShowGameOverScreen() {
		// Assumes the game is running, because the toggle would resume time if it were already
		// paused.
		pause();
		ShowScreen(ScreenType.GameOver);
	}
	
}
