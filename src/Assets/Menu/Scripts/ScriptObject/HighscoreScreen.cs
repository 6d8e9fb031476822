/*
 * Shows a leaderboard table of rank, name and score in metres inside a scroll view. Show starts a
 * coroutine that looks up the player's rank on the development track. UpdateOwnRank requests the
 * rankings from five places above to five below a given rank, passing this screen, and
 * receiveRankings stores the returned rows for OnGUI. Until rows arrive, numbered filler rows are
 * drawn instead. Start publishes the instance through the static Singleton.
 */
using UnityEngine;

using AssemblyCSharp;

public class HighscoreScreen : MenuScreen {
    /// <summary>
    /// Rows that fit in the viewport height.
    /// </summary>
    int numberOfScores = 10;

    Vector2 screenSize;
    Rect scrollViewPosition;
    Vector2 scrollPosition = Vector2.zero;

    HighscoreEntry[] scores;

    float heightPerScore;
    float widthForName, widthForScore, widthForRank;

	public static HighscoreScreen Singleton;
	
	public override void Start () {
        enabled = false;
		
        screenSize = new Vector2(Screen.width, Screen.height);
        scrollViewPosition = new Rect(screenSize.x * 0.17f, screenSize.y * 0.14f, screenSize.x * 0.7f, screenSize.y * 0.72f);
        // e.g. a 1080-high screen gives a 777.6 px viewport and 77.76 px rows.
        heightPerScore = scrollViewPosition.height / numberOfScores;
        // Rank and score take a quarter each and name a half, so the three columns fill the width
        // exactly.
        widthForName = scrollViewPosition.width / 2;
        widthForScore = scrollViewPosition.width / 4;
        widthForRank = widthForScore;

        Singleton = this;
		
		base.Start();
	}
	
	public override void Show() {
        StartCoroutine(Indestructible<Highscores>.Instance.GetRank(Indestructible<Globals>.Instance.DevelopementTrack));

        enabled = true;
		
		base.Show();
	}

    void InitializeScorePlaceholder() {
        
    }
	
	public override void Hide() {
		enabled = false;
		
		base.Hide();
	}


	public override AnimatedButton PressedButton(Vector2 lastTouch) {
		return base.PressedButton(lastTouch);
	}
	
	/// <summary>
	/// Replaces the drawn rows with the given array; the loop only logs each score, and a null
	/// array would throw at scores.Length.
	/// </summary>
	public void receiveRankings(HighscoreEntry[] rankings) {
        scores = rankings;

        for (int i = 0; i < scores.Length; i++)
        {
            Debug.Log("Rank " + i.ToString() + "is: [" + scores[i].Score + "]");
        }
    }

    public void UpdateOwnRank(int rank) {
        Debug.Log("Own rank is " + rank);
        // Keeps rank - 5 from going below zero; e.g. rank 3 requests 0 to 10 and rank 42 requests
        // 37 to 47.
        if (rank < 5) rank = 5;
        StartCoroutine(Indestructible<Highscores>.Instance.GetRankings(Indestructible<Globals>.Instance.DevelopementTrack, rank-5, rank+5, this));
    }

    void OnGUI() {
        // The content rect is the viewport's own size; rows stack from its top at i *
        // heightPerScore.
        scrollPosition = GUI.BeginScrollView(scrollViewPosition, scrollPosition, new Rect(0.0f, 0.0f, scrollViewPosition.width, scrollViewPosition.height));

        // With rankings, one row per entry up to 20; without, filler rows numbered 0 to 19.
        for (int i = 0; i < 20; i++) {
            if (scores != null) {
                if (i < scores.Length) {
                    GUI.Box(new Rect(0, i * heightPerScore, widthForRank, heightPerScore), scores[i].Rank.ToString(), Indestructible<Globals>.Instance.HighscoreStyle);
                    GUI.Box(new Rect(widthForRank, i * heightPerScore, widthForName, heightPerScore) , scores[i].Name.ToString(), Indestructible<Globals>.Instance.HighscoreStyle);
                    GUI.Box(new Rect(widthForRank + widthForName, i * heightPerScore, widthForScore, heightPerScore), scores[i].Score.ToString() + "m", Indestructible<Globals>.Instance.HighscoreStyle);
                }
            }
            else {
                GUI.Box(new Rect(0, i * heightPerScore, widthForRank, heightPerScore), i.ToString(), Indestructible<Globals>.Instance.HighscoreStyle);
                GUI.Box(new Rect(widthForRank, i * heightPerScore, widthForName, heightPerScore), "Scores " + i.ToString(), Indestructible<Globals>.Instance.HighscoreStyle);
                GUI.Box(new Rect(widthForRank + widthForName, i * heightPerScore, widthForScore, heightPerScore), "Rank " + i.ToString(), Indestructible<Globals>.Instance.HighscoreStyle);
            }
        }

        GUI.EndScrollView();
    }
}
