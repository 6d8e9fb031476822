/*
 * Plays the menu scene through Game as a player does, by pressing named buttons, tapping screen
 * points, typing, tilting and pressing keys. Each test checks the shown screen, the screen text,
 * the saved purchases.xml and the live singletons. Each test builds its own Game, so it starts
 * from a fresh data folder with first-start values. Game.Restart reuses that folder, which lets a
 * test see what a new start reads back. Money and settings are sometimes written straight into
 * UserPurchases.Values or Settings before any press.
 */
using System.IO;
using AssemblyCSharp;
using System.Linq;
using UnityEngine;
using Xunit;

// The menu scene's jobs (shared/jobs.md 1-9, 11, 12) and the rules they rest on.
public class MenuTests
{
	/// <summary>
	/// Read raw so tests check the exact elements written, e.g.
	/// &lt;ActiveRacer&gt;2&lt;/ActiveRacer&gt; on a first start.
	/// </summary>
	static string Purchases(Game game) => File.ReadAllText(Path.Combine(game.Data, "purchases.xml"));

	[Fact]
	public void StartShowsTheMainMenuWithTheDefaultsOfAFirstStart()
	{
		using (Game game = new Game()) {
			string screen = game.Screen;
			Assert.Contains("scene MenuScene, screen Main", screen);
			// A button line carries the point where a tap reaches it, here 400 346.
			Assert.Contains("button Play Play \"Play\", tap 400 346", screen);
			Assert.Contains("button Highscore", screen);
			string purchases = Purchases(game);
			Assert.Contains("<ActiveRacer>2</ActiveRacer>", purchases);
			Assert.Contains("<ShieldLeftInSeconds>24</ShieldLeftInSeconds>", purchases);
			Assert.Contains("<SlowMotionLeftInSeconds>18</SlowMotionLeftInSeconds>", purchases);
			// On a first start colour 3 is available and colour 4 is not; the colour test below
			// buys colour 4 for 500.
			Assert.True(UserPurchases.Values.IsColorAvailable(3));
			Assert.False(UserPurchases.Values.IsColorAvailable(4));
		}
	}

	[Fact]
	public void EachButtonOpensItsScreenAndBackGoesWhereBackSays()
	{
		using (Game game = new Game()) {
			// Host.Run answers a misspelled button, or a command missing its argument, with a bad
			// command line. Press would fail on that output, since it asserts empty output.
			Assert.Equal("bad command: press Setings\n", game.Play("press Setings"));
			Assert.Equal("bad command: frames\n", game.Play("frames"));
			(string press, ScreenType shown)[] steps = {
				("Settings", ScreenType.Settings), ("Audio", ScreenType.Audio), ("Back", ScreenType.Settings),
				("Controls", ScreenType.Controls), ("CalibrateSettings", ScreenType.CalibrationScreen),
				("Back", ScreenType.Controls), ("Back", ScreenType.Settings), ("ChangeName", ScreenType.ChangeNameScreen),
				("Back", ScreenType.Settings), ("Back", ScreenType.Main), ("Highscore", ScreenType.Highscore),
				("Back", ScreenType.Main), ("Play", ScreenType.VehicleSelection), ("Garage", ScreenType.Garage),
				("Back", ScreenType.VehicleSelection), ("Shop", ScreenType.Shop), ("Back", ScreenType.VehicleSelection),
				("Shop", ScreenType.Shop), ("GetCredits", ScreenType.GetCreditsScreen) };
			// Press waits 90 frames after each button, and each step checks the screen that button
			// leads to. Back returns to the screen that opened the current one: from
			// CalibrationScreen it gives Controls, then Settings, then Main.
			foreach (var step in steps) {
				game.Press(step.press);
				Assert.Equal(step.shown, game.Shown);
			}
			// Escape from GetCreditsScreen returns to Shop, while BackToMain from there goes
			// straight to Main.
			game.Play("key Escape", "frames 90");
			Assert.Equal(ScreenType.Shop, game.Shown);
			game.Press("GetCredits");
			game.Press("BackToMain");
			Assert.Equal(ScreenType.Main, game.Shown);
			game.Press("Settings");
			// Escape from Settings returns to Main. Escape on Main then requests a quit within a
			// single frame.
			game.Play("key Escape", "frames 90");
			Assert.Equal(ScreenType.Main, game.Shown);
			game.Play("key Escape", "frames 1");
			Assert.True(Engine.QuitRequested);
		}
	}

	[Fact]
	public void SettingsTogglesRelabelTheirButtonsAndAreKeptAcrossRestarts()
	{
		using (Game game = new Game()) {
			game.Press("Settings");
			game.Press("Audio");
			Assert.Contains("\"Music: On\"", game.Screen);
			// A toggle needs only 5 frames. Each press flips one setting and relabels its own
			// button.
			game.Press("BGMToggle", 5);
			game.Press("SFXToggle", 5);
			Assert.Contains("\"Music: Off\"", game.Screen);
			Assert.Contains("\"Effects: Off\"", game.Screen);
			game.Press("Back");
			game.Press("Controls");
			game.Press("TiltToggle", 5);
			Assert.Contains("\"Controls: Tilt\"", game.Screen);
			// Restart builds a new Host on the same data folder, so the three toggled settings
			// must be read back from storage.
			game.Restart();
			Settings settings = Indestructible<Settings>.Instance;
			Assert.True(!settings.UseBGM && !settings.UseSFX && settings.UseTiltControl);
		}
	}

	[Fact]
	public void AudioPlaysOnlyWhatTheSettingsAllow()
	{
		using (Game game = new Game()) {
			// Only one frame runs after the press, so the button sound is still playing when
			// checked.
			game.Play("press Play", "frames 1");
			Assert.True(Game.Playing("ButtonSound"));
			game.Play("frames 90");
			game.Press("Back");
			game.Race();
			Assert.True(Game.Playing("EngineSound"));
			Assert.True(Game.Playing("FirstBackgroundSound") || Game.Playing("SecondBackgroundSound"));

			// Both flags are turned off before the restart, so after it no button, engine or
			// background sound may play.
			Indestructible<Settings>.Instance.UseSFX = false;
			Indestructible<Settings>.Instance.UseBGM = false;
			game.Restart();
			game.Play("press Play", "frames 1");
			Assert.False(Game.Playing("ButtonSound"));
			game.Play("frames 90");
			game.Press("Back");
			game.Race();
			Assert.False(Game.Playing("EngineSound") || Game.Playing("FirstBackgroundSound") || Game.Playing("SecondBackgroundSound"));
		}
	}

	[Fact]
	public void CalibrationLevelsTheTiltThatSteersTheRacer()
	{
		using (Game game = new Game()) {
			game.Press("Settings");
			game.Press("Controls");
			game.Press("TiltToggle", 5);
			game.Press("CalibrateSettings");
			// Calibrating at a tilt of 0.3 makes that tilt neutral. Racing at 0.3 leaves both
			// HasOnlySteered flags true, while 0.1 clears HasOnlySteeredRight but keeps
			// HasOnlySteeredLeft.
			game.Play("tilt 0.3");
			game.Press("Calibrate");
			Assert.Equal(ScreenType.Controls, game.Shown);
			game.Press("Back");
			game.Press("Back");
			game.Race();
			RacerBehaviour racer = Game.Find<RacerBehaviour>();
			game.Play("frames 120");
			Assert.True(racer.HasOnlySteeredLeft && racer.HasOnlySteeredRight);
			game.Play("tilt 0.1", "frames 10");
			Assert.False(racer.HasOnlySteeredRight);
			Assert.True(racer.HasOnlySteeredLeft);
		}
	}

	[Fact]
	public void TheNameFieldTakesSixteenCharactersWithoutEnterAndSaveKeepsIt()
	{
		using (Game game = new Game()) {
			game.Press("Settings");
			game.Press("ChangeName");
			Assert.Contains("field \"Pilot\"", game.Screen);
			// Each \b removes one of the five letters of Pilot, and the \n does not end the input.
			// The field keeps SpeedyGonzalesT, which is 15 characters.
			game.Play("type \\b\\b\\b\\b\\bSpeedy\\nGonzalesTheSecond", "frames 2");
			Assert.Contains("field \"SpeedyGonzalesT\"", game.Screen);
			// After the tap at 400 144 the asserts expect the Settings screen and the name saved
			// in purchases.xml.
			game.Play("tap 400 144", "frames 90");
			Assert.Equal(ScreenType.Settings, game.Shown);
			Assert.Contains("<PlayerName>SpeedyGonzalesT</PlayerName>", Purchases(game));
		}
	}

	[Fact]
	public void ALockedRacerShowsItsBadgesHidesItsColoursAndCannotRace()
	{
		using (Game game = new Game()) {
			game.Press("Play");
			Assert.Contains("button SelectFirstColor", game.Screen);
			// NextVehicle moves from racer 2 to racer 0, which is locked. The screen then shows 0
			// of 200 badges and no colour buttons, yet the choice is saved as ActiveRacer 0.
			game.Press("NextVehicle", 60);
			string screen = game.Screen;
			Assert.Contains("box \"0 / 200\"", screen);
			Assert.DoesNotContain("SelectFirstColor", screen);
			Assert.Contains("<ActiveRacer>0</ActiveRacer>", Purchases(game));
			// BeginRace on a locked racer starts no level load.
			game.Press("BeginRace");
			Assert.False(Application.isLoadingLevel);
		}
	}

	[Fact]
	public void AnUnlockedColourPaintsTheRacerAndALockedOneCosts500()
	{
		using (Game game = new Game()) {
			// 600 covers one 500 colour with 100 left over.
			UserPurchases.Values.PlayerMoney = 600;
			game.Press("Play");
			game.Press("SelectSecondColor", 120);
			game.Play("tap 160 48", "frames 90");
			Assert.Equal(ScreenType.VehicleSelection, game.Shown);
			// The second colour of racer 2 must match entry 6 of ColorScreen.Colors in its green
			// channel, and the garage button must show the same value.
			Color painted = UserPurchases.GetColorForRacer(2, 1);
			Assert.Equal(ColorScreen.Instance.Colors[6].g, painted.g);
			game.Press("Garage");
			Assert.Equal(painted.g, Game.Find<GarageScreen>().secondColorButton.guiTexture.color.g);
			game.Press("Back");

			game.Press("SelectFirstColor", 120);
			game.Play("tap 448 48", "frames 3");
			Assert.Contains("Your money: 600$", game.Screen);
			// The purchase takes 500, so 600 - 500 = 100, and colour 4 becomes available.
			game.Play("tap 459 193", "frames 3");
			Assert.Equal(100, UserPurchases.Values.PlayerMoney);
			Assert.True(UserPurchases.Values.IsColorAvailable(4));
		}
	}

	[Fact]
	public void ALockedColourWithoutMoneyOffersMoreAndCancelCloses()
	{
		using (Game game = new Game()) {
			game.Press("Play");
			game.Press("SelectFirstColor", 120);
			// After the first pair of taps the unlock prompt is gone. After the second pair, with
			// no money, the not-enough box shows and colour 4 stays locked until a further tap
			// closes the box.
			game.Play("tap 448 48", "frames 3", "tap 341 193", "frames 3");
			Assert.DoesNotContain("Unlock color", game.Screen);
			game.Play("tap 448 48", "frames 3", "tap 459 193", "frames 3");
			Assert.Contains("box \"Not enough money\"", game.Screen);
			Assert.False(UserPurchases.Values.IsColorAvailable(4));
			game.Play("tap 238 135", "frames 3");
			Assert.DoesNotContain("Not enough money", game.Screen);
		}
	}

	[Fact]
	public void TheShopTakesTheMoneyAndGivesTheItem()
	{
		using (Game game = new Game()) {
			UserPurchases.Values.PlayerMoney = 1000;
			ShieldButton.Instance = null; // as on a first start, before any race
			game.Press("Play");
			game.Press("Shop", 10);
			game.Play("tap 674 379", "frames 3");
			// The shield costs 150 and adds 4 seconds: 1000 - 150 = 850, and 24 + 4 = 28.
			Assert.Equal(850, UserPurchases.Values.PlayerMoney);
			Assert.Equal(28, UserPurchases.Values.ShieldLeftInSeconds);
			Assert.Contains("box \"Purchase completed\"", game.Screen);
			game.Play("frames 120", "swipe 200 300 60", "frames 300");
			Assert.Contains("box \"10000$\"", game.Screen);
		}
	}

	[Fact]
	public void WithoutTheMoneyTheShopOffersMore()
	{
		using (Game game = new Game()) {
			UserPurchases.Values.PlayerMoney = 100;
			game.Press("Play");
			game.Press("Shop", 10);
			game.Play("tap 674 379", "frames 3");
			// 100 is below the 150 price, so money and the 24 shield seconds stay unchanged.
			Assert.Equal(100, UserPurchases.Values.PlayerMoney);
			Assert.Equal(24, UserPurchases.Values.ShieldLeftInSeconds);
			Assert.Contains("box \"Not enough money\"", game.Screen);
		}
	}

	[Fact]
	public void BillingNeverPaysButAnOwnedCreditPackageIsCreditedOnce()
	{
		using (Game game = new Game()) {
			game.Press("Play");
			game.Press("SelectFirstColor", 120);
			// After the third tap the not-enough box is gone, yet money stays 0, so the billing
			// step credits nothing.
			game.Play("tap 448 48", "frames 3", "tap 459 193", "frames 3", "tap 573 311", "frames 3");
			Assert.DoesNotContain("Not enough money", game.Screen);
			Assert.Equal(0, UserPurchases.Values.PlayerMoney);

			// An owned credit.package_50 adds 5000 the first time GetCredits opens. Opening it
			// again leaves 5000, so an owned package is credited only once.
			GoogleIAB.RecordOwnedPurchaseForTest("credit.package_50");
			game.Press("Back");
			game.Press("Shop");
			game.Press("GetCredits");
			Assert.Equal(5000, UserPurchases.Values.PlayerMoney);
			game.Press("BackToMain");
			game.Press("Play");
			game.Press("Shop");
			game.Press("GetCredits");
			Assert.Equal(5000, UserPurchases.Values.PlayerMoney);
		}
	}

	[Fact]
	public void TheLoadingScreenDrawsThreeNewMissionsAndATapStartsTheRace()
	{
		using (Game game = new Game()) {
			game.Press("Play");
			// Two frames after BeginRace the three missions are listed but the tap prompt is not.
			// Ten frames later the prompt shows, and the scene stays MenuScene until the tap.
			game.Play("press BeginRace", "frames 2");
			string loading = game.Screen;
			Assert.DoesNotContain("Tap to continue!", loading);
			string[] missions = Enumerable.Range(0, 3).Select(MissionTracker.Singleton.GetDescriptionOfMission).ToArray();
			Assert.Equal(3, missions.Distinct().Count());
			Assert.All(missions, m => Assert.Contains("box \"" + m + "\"", loading));
			game.Play("frames 10");
			Assert.Contains("box \"Tap to continue!\"", game.Screen);
			Assert.Contains("box \"Bonus objectives:\" at 160,0 ", game.Screen);
			Assert.Equal("MenuScene", Application.loadedLevelName);
			game.Play("tap 400 240", "frames 2");
			Assert.Equal("TestScene", Application.loadedLevelName);
			// Settings, Highscores and TapjoyCurrencyManager must still exist after the scene
			// change.
			Assert.True(Game.Find<Settings>() && Game.Find<Highscores>() && Game.Find<TapjoyCurrencyManager>());
		}
	}

	[Fact]
	public void TapjoyCountsEarnedPointsAndAFailedOfferWallShowsThePopUp()
	{
		using (Game game = new Game()) {
			TapjoyCurrencyManager tapjoy = Indestructible<TapjoyCurrencyManager>.Instance;
			// Points earned through the plug-in add to Credits at once: 25 earned raise Credits by
			// exactly 25.
			Assert.True(tapjoy.Ready);
			int credits = tapjoy.Credits;
			TapjoyPlugin.EarnTapPointsForTest(25);
			Assert.Equal(credits + 25, tapjoy.Credits);
			game.Press("Play");
			game.Press("Shop");
			game.Press("GetCredits");
			// ShowOffers fails here, and its error label stays up until the tap at 400 180 closes
			// it.
			game.Press("ShowOffers", 3);
			Assert.Contains("label \"There was an error with the last Action.", game.Screen);
			game.Play("tap 400 180", "frames 90");
			Assert.DoesNotContain("There was an error", game.Screen);
			Assert.Contains("button ShowOffers", game.Screen);
		}
	}
}
