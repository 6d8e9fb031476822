// The screens of Menu and InGameMenu.
public enum ScreenType
{
	None,
	Main,
	Settings,
	Audio,
	Controls,
	CalibrationScreen,
	ChangeNameScreen,
	Highscore,
	VehicleSelection,
	ColorScreen,
	Shop,
	GetCreditsScreen,
	Garage,
	InGame,
	InGamePause,
	InGameSettings,
	InGameAudio,
	InGameControls,
	GameOver
}
