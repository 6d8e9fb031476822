/*
 * Shows one racer model at a time, lets the player step through the models with a fade, and treats
 * a racer as locked until the player has enough badges for it. The racer index and badge table are
 * static so Menu can query them without a reference. NextRacer and PreviousRacer only set
 * nextRacer and a timer. Update fades the model, swaps it once the timer falls below half, saves
 * the choice and then recolours or blacks out the colour buttons.
 */
using UnityEngine;

public class SelectVehicleScreen : MenuScreen {
	// Contains the available racers to unlock and choose
	public Transform[] RacerModels;
	
	private static int currentColor;
	public AnimatedButton firstColorButton;
	public AnimatedButton secondColorButton;
	public AnimatedButton thirdColorButton;
	
	public GUIText lockedLabel;
	
	// Access the arrays current content
	private static int currentRacer;
	private static int nextRacer;
	
	// Timers and such
	public float SelectionDelay = 1f;
	private float switchDelay	= 0f;
	
	/// <summary>
	/// Copied from RacerUnlockBadgesRequired in Start. It needs an entry for every racer index, and
	/// static callers depend on Start having run.
	/// </summary>
	private static int[] RequiredBadges;
	
	public int[] RacerUnlockBadgesRequired;
	
	private Rect badgeIconRect;
	
	private bool currentRacerLocked = false;
	
	public static int GetSelectedRacerColor()
	{
		return currentColor;
	}
	
	
	public static void SetSelectedRacerColor(int newColor)
	{
		currentColor = newColor;
	}
	
	public static int GetCurrentRacer()
	{
		return currentRacer;
	}
	
	public override void Start () 
	{
		for(int i = 0; i < RacerModels.Length; i++) 
		{
			RacerModels[i].transform.renderer.material.SetFloat("_Fade", 1f);
			RacerModels[i].renderer.enabled	= false;
		}
		base.Start();
		
		lockedLabel.text	= string.Empty;
		lockedLabel.fontSize	= (int)(Screen.height * 0.0556);
		
		badgeIconRect	= new Rect(Screen.width * 0.640f, Screen.height * 0.06f, Screen.width * 0.015f, Screen.height * 0.045f);
		
		UserPurchases.Load();
		// Resumes on the saved racer; equal current and next indices mean no switch is pending.
		currentRacer	= nextRacer	= UserPurchases.Values.ActiveRacer;
		RequiredBadges = RacerUnlockBadgesRequired;
		
		UpdateColors();
		
		firstColorButton.Hide();
		secondColorButton.Hide();
		thirdColorButton.Hide();
	}
	
	
	public static bool QuerySelectedRacerAvailable()
	{
		// True when the player's badges reach the shown racer's requirement, for example 5 badges
		// against a requirement of 5.
		return UserPurchases.Values.Badges >= RequiredBadges[currentRacer];
	}
	
	
	public void SetRacerColor(int index, Color newColor)
	{
		// Slots 0 to 2 map to the shader properties _Color1 to _Color3; any other index is
		// ignored.
		if(index >= 0 && index < 3)
			RacerModels[currentRacer].renderer.material.SetColor("_Color" + (index+1), newColor);
	}
	
	
	private void SetLockedColors()
	{
		SetRacerColor(0, Color.black);
		SetRacerColor(1, Color.black);
		SetRacerColor(2, Color.black);
		
		firstColorButton.SetColor(Color.black);
		secondColorButton.SetColor(Color.black);
		thirdColorButton.SetColor(Color.black);
		
		firstColorButton.Hide();
		secondColorButton.Hide();
		thirdColorButton.Hide();
	}
	
	
	private void UpdateColors()
	{
		firstColorButton.Show();
		secondColorButton.Show();
		thirdColorButton.Show();
		
		// Colours come from the saved active racer, which equals currentRacer once a switch has
		// been saved.
		SetRacerColor(0, UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 0));
		SetRacerColor(1, UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 1));
		SetRacerColor(2, UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 2));
		
		firstColorButton.SetColor(UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 0));
		secondColorButton.SetColor(UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 1));
		thirdColorButton.SetColor(UserPurchases.GetColorForRacer(UserPurchases.Values.ActiveRacer, 2));
	}
	
	/// <summary>
	/// Select the next racer for unlocking.
	/// </summary>
	public void NextRacer()
	{
		switchDelay	= SelectionDelay;
		
		// Wraps around: with three models, racer 2 steps to 0.
		nextRacer	= currentRacer + 1 < RacerModels.GetLength(0) ? currentRacer + 1 : 0;
		
		firstColorButton.transform.position += Vector3.left * 3f;
		secondColorButton.transform.position += Vector3.left * 3f;
		thirdColorButton.transform.position += Vector3.left * 3f;
	}
	/// <summary>
	/// Select the previous racer for unlocking.
	/// </summary>
	public void PreviousRacer()
	{
		switchDelay	= SelectionDelay;
		
		// Wraps around: with three models, racer 0 steps back to 2.
		nextRacer	= currentRacer - 1 >= 0 ? currentRacer - 1 : RacerModels.GetLength(0) - 1;
		
		firstColorButton.transform.position += Vector3.left * 3f;
		secondColorButton.transform.position += Vector3.left * 3f;
		thirdColorButton.transform.position += Vector3.left * 3f;
	}
	
	public override void Hide()
	{
		for(int i = 0; i < RacerModels.Length; i++)
			RacerModels[i].renderer.enabled = false;
		
		currentRacerLocked = false;
		
		base.Hide();
	}
	public override void Show()
	{
		base.Show();
		
		// Only the current model is made visible. A locked racer gets black colours, and OnGUI
		// draws its badge count.
		RacerModels[currentRacer].renderer.enabled	= true;
		
		if(QuerySelectedRacerAvailable())
		{
			UpdateColors();
			currentRacerLocked = false;
		}
		else
		{
			currentRacerLocked = true;
			SetLockedColors();
		}
	}
	
	private void OnGUI()
	{
		if(currentRacerLocked)
		{
			// Shows progress such as "3 / 5" while the racer is locked.
			GUI.Box(badgeIconRect, UserPurchases.Values.Badges + " / " + RequiredBadges[currentRacer], 
				Indestructible<Globals>.Instance.BadgeLabel);
		}
	}
	
	private void Update()
	{
		// Worked with SelectionDelay 1. While the timer t runs from 1 down to 0.5, _Fade is 2 −
		// 2t, going from 0 to 1. Below 0.5, an unlocked racer gets 2t, going from 1 to 0, and a
		// locked one gets t + 0.5, ending at 0.5.
		if(switchDelay > SelectionDelay * 0.5f)
		{
			RacerModels[currentRacer].transform.renderer.material.SetFloat("_Fade", (2f - switchDelay * 2f));
			
		}
		if(switchDelay < SelectionDelay * 0.5f)
		{
			if(QuerySelectedRacerAvailable())
				RacerModels[currentRacer].transform.renderer.material.SetFloat("_Fade", (switchDelay * 2f));
			else
				RacerModels[currentRacer].transform.renderer.material.SetFloat("_Fade", (switchDelay * 1f + 0.5f));
		}
		for(int i = 0; i < RacerModels.Length; i++)
		{
			// Every model turns about the current model's up axis by 0.5 × deltaTime each frame,
			// so hidden models keep turning too.
			RacerModels[i].RotateAround(RacerModels[currentRacer].up, 0.5f * Time.deltaTime);
		}
		
		if(switchDelay > 0f)
			switchDelay	-= Time.deltaTime;
		
		// The swap happens on the first frame the timer is under half. It sets the old model's
		// _Fade to 1, hides that model, shows the new one, saves the choice, then applies locked
		// or unlocked colours.
		if(switchDelay < SelectionDelay * 0.5)
		{
			if(nextRacer == currentRacer)
				return;
			
			RacerModels[currentRacer].transform.renderer.material.SetFloat("_Fade", 1f);
			RacerModels[currentRacer].renderer.enabled	= false;
			RacerModels[nextRacer].renderer.enabled	= true;
			currentRacer	= nextRacer;
			
			// Save the new racer type
			UserPurchases.Values.ActiveRacer	= currentRacer;
			UserPurchases.Save();
			
			if(QuerySelectedRacerAvailable())
			{
				currentRacerLocked = false;
				UpdateColors();
			}
			else
			{
				currentRacerLocked = true;
				SetLockedColors();
			}
		}
	}
}
