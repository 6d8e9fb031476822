/*
 * Drives whole races and the highscore screen through Game, then checks what reaches the highscore
 * server that Server starts and what the game keeps in Highscores.xml in its data folder. A test
 * opens a Server only when the server must answer. Where it does, the nested using blocks dispose
 * the Game before the server process is killed. Scores are read back with Server.Get, so each test
 * compares the scores and names the game sent with what the server ranks.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs that reach the highscore server (shared/jobs.md 10, 19, 20), run against its stand-in.
public class HighscoreTests
{
	static readonly string Device = WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier);

	/// <summary>
	/// Read as raw text, so tests search the XML for a player-name element and its Submitted flag
	/// rather than parsing it.
	/// </summary>
	static string Buffer(Game game) => File.ReadAllText(Path.Combine(game.Data, "Highscores.xml"));

	/// <summary>
	/// The number of frames sets how long the race runs before H is held. The last test runs 400
	/// frames and then 60, and expects the score of the first, unsent run on top of the server's
	/// list.
	/// </summary>
	static void GameOver(Game game, int frames)
	{
		game.Race();
		game.Play("frames " + frames, "key H 20", "frames 200");
	}

	[Fact]
	public void TheHighscoreScreenListsTheRanksAroundThisDevice()
	{
		using (new Server())
		using (Game game = new Game()) {
			// Two scores are seeded directly, Rival at 900 above Me at 400. This puts this device
			// at rank 2, in the row at 136,102 beside the name Me.
			Server.Get("SubmitScore.php?Username=Rival&Score=900&DeviceID=rival&Track=DevelopmentTrack");
			Server.Get("SubmitScore.php?Username=Me&Score=400&DeviceID=" + Device + "&Track=DevelopmentTrack");
			game.Press("Highscore", 10);
			string screen = game.Screen;
			Assert.Contains("box \"Rival\"", screen);
			Assert.Contains("box \"900m\"", screen);
			Assert.Contains("box \"2\" at 136,102", screen);
			Assert.Contains("box \"Me\" at 276,102", screen);
			Assert.Contains("box \"400m\"", screen);
		}
	}

	[Fact]
	public void WithoutAServerTheHighscoreScreenKeepsItsPlaceholders()
	{
		// No Server is opened here, so nothing answers on the proxy port and the screen keeps its
		// placeholder label.
		using (Game game = new Game()) {
			game.Press("Highscore", 10);
			Assert.Contains("box \"Scores 1\"", game.Screen);
		}
	}

	[Fact]
	public void GameOverGivesBadgesKeepsTheBestDistanceAndSendsTheScore()
	{
		using (new Server())
		using (Game game = new Game()) {
			game.Race();
			// Holding H ends the run. Twenty frames later the game-over text is up but Restart is
			// not yet listed; it appears after 180 more frames.
			game.Play("frames 60", "key H 20", "frames 20");
			Assert.Contains("text \"GAME OVER\\n (", game.Screen);
			Assert.DoesNotContain("button Restart", game.Screen);
			game.Play("frames 180");
			string screen = game.Screen;
			Assert.Contains("button Restart TryAgain", screen);
			Assert.Contains("button BackToMain MainMenu", screen);
			// Each accomplished mission of the three is worth 200 badges, so 0 to 3 missions give
			// 0 to 600.
			int accomplished = Enumerable.Range(0, 3).Count(MissionTracker.Singleton.GetAccomplishedStateOfMission);
			Assert.Equal(200 * accomplished, UserPurchases.Values.Badges);
			Assert.Equal(DistanceLabel.Instance.GetDistance(), UserPurchases.Values.MaxTravelledDistance);
			// With no name set, the buffer keeps the score under an element named Empty. Submitted
			// true records that the server took it, and as the only entry this device ranks 1.
			Assert.Contains("<Empty Submitted=\"true\">", Buffer(game));
			Assert.Equal("1", Server.Get("GetRank.php?DeviceID=" + Device + "&Track=DevelopmentTrack"));
		}
	}

	[Fact]
	public void ANameThatIsNoXmlNameIsKeptOnceAndSentAsTyped()
	{
		using (new Server())
		using (Game game = new Game()) {
			// A space is not allowed in an XML element name. The buffer element is therefore
			// Ace_x0020_Pilot, the XmlConvert encoding of the space, while the server must receive
			// the name as typed.
			UserPurchases.Values.PlayerName = "Ace Pilot";
			GameOver(game, 60);
			Assert.Contains("button Restart TryAgain", game.Screen);
			int accomplished = Enumerable.Range(0, 3).Count(MissionTracker.Singleton.GetAccomplishedStateOfMission);
			Assert.Equal(200 * accomplished, UserPurchases.Values.Badges);
			// Takes the text between the element's opening tag and the next '<' as the kept score,
			// then expects that same value as the top score on the server.
			string kept = Buffer(game).Split("<Ace_x0020_Pilot Submitted=\"true\">")[1].Split('<')[0];
			Assert.Contains("<username>Ace Pilot</username><score>" + kept + "</score>",
				Server.Get("GetRankRange.php?From=0&To=1&Track=DevelopmentTrack"));
		}
	}

	[Fact]
	public void AScoreThatCouldNotBeSentIsSentWithTheNextOnceTheServerAnswers()
	{
		// No server exists for this first race, so the send fails and the buffer keeps Submitted
		// false.
		using (Game game = new Game()) {
			GameOver(game, 400);
			string unsent = Buffer(game);
			Assert.Contains("<Empty Submitted=\"false\">", unsent);
			using (new Server()) {
				game.Press("BackToMain", 120);
				GameOver(game, 60);
				Assert.Contains("<Empty Submitted=\"true\">", Buffer(game));
				// The score kept unsent from the 400-frame run must now be on the server as the
				// top entry, so it was sent when the 60-frame run's score went out.
				string best = unsent.Split("<Empty Submitted=\"false\">")[1].Split('<')[0];
				Assert.Contains("<score>" + best + "</score>", Server.Get("GetRankRange.php?From=0&To=1&Track=DevelopmentTrack"));
			}
		}
	}
}
