/*
 * Shows the game-over screen: a label that fades in, then the three mission results revealed one
 * by one. About two seconds after Show, Update credits badges, saves the highscore and reveals the
 * two buttons. timeSinceShow drives both OnGUI and Update, and -1 marks that the reveal has
 * finished.
 */
using UnityEngine;
using AssemblyCSharp;

public class GameOverScreen : MenuScreen
{
	Vector2 screenSize;
	public GUIText gameOverLabel;
	public AnimatedButton MainMenuButton;
	public AnimatedButton TryAgainButton;

	private Color labelColor;
	
	private Vector2 iconSize;

	private Vector2 redCrossSize;
	
	private Rect objectiveRect;
	
	private Rect iconRect;
	
	private Rect redCrossRect;
	
	private Rect descriptionRect;
	
	/// <summary>
	/// Counts seconds since Show; set to -1 once the reward step has run, which stops the count and
	/// runs that step only once.
	/// </summary>
	private float timeSinceShow;

	private bool isActive;
	
	Texture redCrossTexture = new Texture();
	

	public override void Start()
	{
		screenSize = new Vector2(Screen.width,Screen.height);
		
		base.Start();
		
		MainMenuButton.guiTexture.color = Color.clear;
		TryAgainButton.guiTexture.color = Color.clear;
		isActive = false;
		
		redCrossTexture = Resources.Load("Textures/Menu/redCross") as Texture;
		
		iconSize = new Vector2(Screen.width * 0.015f,  Screen.height * 0.045f);
		
		redCrossSize = new Vector2(Screen.width * 0.03f,  Screen.height * 0.05f);
		
		objectiveRect = new Rect(screenSize.x *0.5f - screenSize.x * 0.3f, screenSize.y * 0.2f, 2* screenSize.x *0.3f, screenSize.y * 0.2f); 
		
		iconRect = new Rect(objectiveRect.x + screenSize.x *0.12f, objectiveRect.y+ objectiveRect.height*0.5f - iconSize.y*0.5f, iconSize.x,  iconSize.y);
		
		redCrossRect = new Rect(objectiveRect.x + screenSize.x *0.06f, objectiveRect.y+ objectiveRect.height*0.5f - redCrossSize.y*0.5f, redCrossSize.x,  redCrossSize.y);
		
		timeSinceShow = 0;

	}
	
	
	private void OnGUI()
	{
		if(!Visible) return;
		// Draws row i once timeSinceShow*2 >= i+1, so rows appear at 0.5, 1.0 and 1.5 seconds, and
		// all three stay drawn once the time is -1.
		for(int i = 0; i < 3; i++)
		{
			if(timeSinceShow*2 < i + 1 && timeSinceShow >= 0) break;
			
			// With height at 0.2 of the screen, rows land at 0.2, 0.4 and 0.6 of the screen
			// height.
			objectiveRect.y = (i+1)*objectiveRect.height;
			
			iconRect.y = objectiveRect.y+ objectiveRect.height*0.5f - iconSize.y*0.5f;

			redCrossRect.y = objectiveRect.y+ objectiveRect.height*0.5f - redCrossSize.y*0.5f;
			
			
			GUI.Box(objectiveRect, string.Empty, Globals.Instance.ShopItemBackground);

			descriptionRect = iconRect;
		
			
	
			descriptionRect.x = descriptionRect.x + iconRect.width + iconRect.width*1.8f;
			descriptionRect.width =objectiveRect.width*0.7f;
			GUI.Box(descriptionRect, MissionTracker.Singleton.GetDescriptionOfMission(i), Globals.Instance.ObjectiveDescription);
		
			if(MissionTracker.Singleton.GetAccomplishedStateOfMission(i))
			{
				GUI.Box(iconRect,"+200",Globals.Instance.BadgeLabel);
			}
			else
			{
				GUI.DrawTexture(redCrossRect, redCrossTexture);	
			}
		}
	}
	
	
	public override void Show() {
			AudioManager.Instance.SwitchEngineSound(false);
		timeSinceShow = 0;
		UserPurchases.Save();
		base.Show();
		MainMenuButton.Hide();
		TryAgainButton.Hide();
		this.isActive = true;
		

	}
	
	public override void Hide()
	{
		base.Hide();
  	
	}
	
        
	public override AnimatedButton PressedButton(Vector2 lastTouch)
	{ 
		return base.PressedButton(lastTouch);
	}
	
	void Update()
	{
		
		if(isActive)
		{
		if(timeSinceShow >=0) timeSinceShow += Time.deltaTime;
		
		labelColor = gameOverLabel.color;
		
		// Dividing by timeScale undoes its effect on deltaTime. At timeScale 0.5, a real 0.016 s
		// frame gives 0.25*0.008/0.5 = 0.004, the same as at full speed; epsilon avoids dividing
		// by zero.
		float fadeProgress = 0.25f * Time.deltaTime/(Time.timeScale + float.Epsilon);

		labelColor.a += fadeProgress;
		labelColor.r -=fadeProgress;
		// Green and blue copy red, so the label fades in while darkening through greys.
		labelColor.b =  labelColor.g = labelColor.r;
		gameOverLabel.color = labelColor;
		gameOverLabel.text = "GAME OVER\n (" + DistanceLabel.Instance.guiText.text + ")";

		// Runs when more than 2 seconds have passed, giving 200 badges for each completed mission.
		if(timeSinceShow*2 > 4)
		{
			for(int i = 0; i < 3; i++)
			{
				if(MissionTracker.Singleton.GetAccomplishedStateOfMission(i)) UserPurchases.Values.Badges += 200;
			}
			UserPurchases.Save();
			Highscores.Instance.SaveScore(UserPurchases.Values.PlayerName ?? "Empty", Globals.Instance.DevelopementTrack,
			DistanceLabel.Instance.GetDistance());
			MainMenuButton.SetColor(
				Color.gray
			);
			TryAgainButton.SetColor(
				Color.gray
			);
			MainMenuButton.Show();
			TryAgainButton.Show();
			// Setting -1 stops both the count and this block.
			timeSinceShow = -1; 
		}
		

		
		// Keeps the best distance up to date on every active frame.
		if(UserPurchases.Values.MaxTravelledDistance < DistanceLabel.Instance.GetDistance())
		{
			UserPurchases.Values.MaxTravelledDistance = DistanceLabel.Instance.GetDistance();
		}
		}
		
	}

	
		
		
}
