/*
 * Starts a race through Game and checks what the game scene does while the racer runs: speed and
 * distance, steering, hits on obstacles, walls, coins and pads, the bought charges, and the pause
 * menu. Racing returns a Game already 60 frames into a race on the first-start racer, and each
 * test disposes it. Hits go through the host's hit command on whichever tube section holds the
 * piece, as Game.OnTrack finds it. On tells a knocked-out or collected piece, whose collider is
 * disabled, from one still in play.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game scene's jobs (shared/jobs.md 13-18) and the rules they rest on.
public class RaceTests
{
	static Game Racing()
	{
		Game game = new Game();
		game.Race();
		game.Play("frames 60");
		return game;
	}

	static RacerBehaviour Racer => Game.Find<RacerBehaviour>();

	static bool On(string piece) => GameObject.Find(Game.OnTrack(piece)).collider.enabled;

	[Fact]
	public void TheRacerSpeedsUpAlongTheTubeWhichRepeatsEvery300Metres()
	{
		using (Game game = Racing()) {
			// These values are sampled before 600 frames run. Afterwards the racer must be faster
			// and past one 300-metre repeat, section C or D must exist, and the track colour must
			// have changed.
			float speed = Racer.rigidbody.velocity.z;
			Material track = Game.Find<Effects>().MaterialsToColor[0];
			Color paint = track.GetColor("_Color1");
			int distance = DistanceLabel.Instance.GetDistance();
			Assert.Contains("text \"" + distance + "m\"", game.Screen);
			game.Play("frames 600");
			Assert.True(Racer.rigidbody.velocity.z > speed);
			Assert.Equal(1, DistanceLabel.Instance.repetitions);
			Assert.True(DistanceLabel.Instance.GetDistance() > 300 + distance);
			Assert.True(GameObject.Find("C.Section") || GameObject.Find("D.Section"));
			Assert.NotEqual(paint.g, track.GetColor("_Color1").g);
			// The speed dial's circle closes: its last slice ends where the first begins.
			Vector3[] dial = (Vector3[])typeof(ValueIcon).GetField("circleVertices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(CountDown.Instance);
			Assert.True((dial[dial.Length - 1] - dial[1]).magnitude < 1e-4f);
		}
	}

	[Fact]
	public void KeysMoveTheRacerRoundTheTubeAndTouchesSteerToo()
	{
		using (Game game = Racing()) {
			// Holding D for 30 frames moves the racer past x 1 and leaves both steer flags true. A
			// tap at x 200 clears HasOnlySteeredRight, and a tap at x 600 clears
			// HasOnlySteeredLeft.
			game.Play("key D 30", "frames 30");
			Assert.True(Racer.transform.position.x > 1);
			Assert.True(Racer.HasOnlySteeredLeft && Racer.HasOnlySteeredRight);
			game.Play("tap 200 50", "frames 10");
			Assert.False(Racer.HasOnlySteeredRight);
			Assert.True(Racer.HasOnlySteeredLeft);
			game.Play("tap 600 50", "frames 10");
			Assert.False(Racer.HasOnlySteeredLeft);
		}
	}

	[Fact]
	public void HittingAnObstacleCostsHealthAndAShieldedHitDestroysIt()
	{
		using (Game game = Racing()) {
			float speed = Racer.rigidbody.velocity.z;
			// Empty output means the hit landed. The obstacle costs 20 of 100 health, slows the
			// racer and starts a shield. The next Trigger1 hit therefore costs nothing, counts as
			// destroyed with the shield and disables RotatingObstacle.
			Assert.Equal("", game.Hit("Obstacle"));
			Assert.Equal(80, HealthDisplay.Instance.GetHealthAmount());
			Assert.True(Racer.rigidbody.velocity.z < speed);
			Assert.True(Racer.ShieldTimeLeft > 0);
			Assert.Contains("text \"80/100\"", game.Screen);

			game.Hit("Trigger1");
			Assert.Equal(80, HealthDisplay.Instance.GetHealthAmount());
			Assert.Equal(1, Racer.ObjectsDestroyedWithShield);
			Assert.False(On("RotatingObstacle"));
		}
	}

	[Fact]
	public void AWallKnocksTheRacerBackUnlessTheShieldIsUp()
	{
		using (Game game = Racing()) {
			// A wall costs 10 health, 100 to 90. A second hit at once costs nothing, counts one
			// destroyed object and leaves the wall on. After 60 frames a third hit costs 10 again.
			game.Hit("Wall");
			Assert.Equal(90, HealthDisplay.Instance.GetHealthAmount());
			game.Hit("Wall");
			Assert.Equal(90, HealthDisplay.Instance.GetHealthAmount());
			Assert.Equal(1, Racer.ObjectsDestroyed);
			Assert.True(On("Wall"));
			game.Play("frames 60");
			game.Hit("Wall");
			Assert.Equal(80, HealthDisplay.Instance.GetHealthAmount());
		}
	}

	[Fact]
	public void BoostShieldAndSlowMotionUseTheirChargesAndJumpLifts()
	{
		using (Game game = Racing()) {
			// Space starts the boost, shown as x2, and the tap at 720 168 must lower
			// BoostLeftInSeconds below 30.
			game.Play("key Space 2", "frames 10");
			Assert.True(Racer.BoostTimeLeft > 0);
			Assert.Contains("text \"x2\"", game.Screen);
			game.Play("tap 720 168", "frames 2");
			Assert.True(UserPurchases.Values.BoostLeftInSeconds < 30);

			game.Play("tap 720 240", "frames 2");
			// Each use takes the charge down from the first-start amount: shield 24 to 20, and
			// slow motion below 18 to 15.
			Assert.Equal(20, UserPurchases.Values.ShieldLeftInSeconds);
			Assert.True(Racer.ShieldTimeLeft > 0);

			game.Play("tap 720 312", "frames 30");
			Assert.Equal(15, UserPurchases.Values.SlowMotionLeftInSeconds);
			Assert.True(Time.timeScale < 1);

			// Pressing J after 200 more frames counts exactly one jump.
			game.Play("frames 200", "key J", "frames 1");
			Assert.Equal(1, Racer.JumpsTaken);
		}
	}

	[Fact]
	public void APickedUpPowerUpLetsTheShockwaveKnockOutObstacles()
	{
		using (Game game = Racing()) {
			// Before any power-up, M leaves the shockwave hidden. After the hit, both power-up
			// buttons show; M then fires the shockwave and hides them. The shockwave's hit takes
			// the obstacle out with no health lost.
			game.Play("key M 2", "frames 2");
			Assert.False(Game.Find<Shockwave>().renderer.enabled);
			game.Hit("PowerUp");
			Assert.True(Racer.leftPowerupButton.visible && Racer.rightPowerupButton.visible);
			Assert.False(On("PowerUp"));
			game.Play("key M 2", "frames 2");
			Assert.True(Game.Find<Shockwave>().renderer.enabled);
			Assert.True(Game.Playing("ShockwaveSound"));
			Assert.False(Racer.leftPowerupButton.visible);
			game.Play("hit Shockwave " + Game.OnTrack("Obstacle"));
			Assert.False(On("Obstacle"));
			Assert.Equal(100, HealthDisplay.Instance.GetHealthAmount());
		}
	}

	[Fact]
	public void ASlowMotionPadWorksOncePerPassOfTheTube()
	{
		using (Game game = Racing()) {
			string pad = Game.OnTrack("SlowMotionPad");
			Collider padCollider = GameObject.Find(pad).collider;
			// Once touched, the pad does not answer a second hit on the same pass, as the did not
			// touch output shows. After a full 300-metre repeat its collider is enabled again.
			game.Play("hit Racer " + pad, "frames 30");
			Assert.True(Time.timeScale < 1);
			Assert.Contains("did not touch", game.Play("frames 200", "hit Racer " + pad));
			game.Play("frames 600");
			Assert.Equal(1, DistanceLabel.Instance.repetitions);
			Assert.True(padCollider.enabled);
		}
	}

	[Fact]
	public void CoinsAddMoneyLevelTheMultiplierAndDoubleWhileBoosting()
	{
		using (Game game = Racing()) {
			// Coin1 adds 1 to money and to the coin count.
			game.Hit("Coin1");
			Assert.Equal(1, UserPurchases.Values.PlayerMoney);
			Assert.Equal(1, CoinDisplay.Instance.coinAmount);
			Assert.False(On("Coin1"));
			Assert.Contains("text \"1$\"", game.Screen);

			// With the boost on, five coins raise money from 1 to 6, the count resets to 0 and x4
			// shows. 180 frames later Coin7 adds 2, 6 to 8, with x2 shown.
			game.Play("key Space 2", "frames 2");
			foreach (int coin in Enumerable.Range(2, 5))
				game.Hit("Coin" + coin);
			Assert.Equal(0, CoinDisplay.Instance.coinAmount);
			Assert.Equal(6, UserPurchases.Values.PlayerMoney);
			Assert.Contains("text \"x4\"", game.Play("frames 2", "screen"));
			game.Play("frames 180");
			game.Hit("Coin7");
			Assert.Equal(8, UserPurchases.Values.PlayerMoney);
			Assert.Contains("text \"x2\"", game.Screen);
		}
	}

	[Fact]
	public void PauseResumeInGameSettingsRestartAndBackToMain()
	{
		using (Game game = Racing()) {
			// Pause sets timeScale to 0. Resume sets it back to 1, and the distance grows again.
			game.Press("Pause", 60);
			Assert.Equal(0, Time.timeScale);
			int distance = DistanceLabel.Instance.GetDistance();
			game.Press("Resume");
			Assert.Equal(1, Time.timeScale);
			Assert.True(DistanceLabel.Instance.GetDistance() > distance);

			game.Press("Pause");
			game.Press("InGameSettings");
			game.Press("InGameAudio");
			game.Press("SFXToggle", 5);
			Assert.Contains("\"Effects: Off\"", game.Screen);
			game.Press("Back");
			game.Press("InGameControls");
			game.Play("tilt 0.2");
			game.Press("Calibrate", 5);
			// Calibrate stores the negative of the current tilt, so 0.2 becomes -0.2.
			Assert.Equal(-0.2f, Indestructible<Settings>.Instance.CalibrationValue);
			game.Press("Back");
			game.Press("Back");
			Assert.Equal(ScreenType.InGamePause, game.Shown);

			RacerBehaviour first = Racer;
			// Restart replaces the racer: the old object compares false and a new one exists.
			game.Press("Restart", 15);
			game.Play("tap 400 240", "frames 90");
			Assert.False(first);
			Assert.True(Racer);

			game.Press("Pause");
			game.Press("BackToMain", 20);
			Assert.Equal("MenuScene", Application.loadedLevelName);
			// After BackToMain each kept manager must exist exactly once, so returning to the menu
			// creates no second copy.
			foreach (System.Type kept in new[] { typeof(Settings), typeof(Globals), typeof(AudioManager), typeof(MissionTracker), typeof(LoadingScreen), typeof(TapjoyCurrencyManager) })
				Assert.Single(Object.FindObjectsOfType(kept));
		}
	}
}
