/*
 * Shows a loading overlay while a scene loads asynchronously, keeping the first instance alive
 * across scene loads as Singleton. TransitionToGame and TransitionToMenu both start LoadLevelAsync
 * and call Show, which enables the renderer. For the game scene, activation is held back and OnGUI
 * draws a background, a progress bar and three mission objectives until the player taps once
 * loading reaches 0.9, when Hide lets the scene activate. Each OnGUI call also passes the progress
 * to the renderer's material.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {

	private Texture[] iconTextures = new Texture[1];

	private Vector2 screenSize;
	private Vector2 touchPosition;
	
	private Vector2 iconSize;
	private Rect objectiveRect;
	private Rect iconRect;
	private Rect fullScreenRect;
	private Rect descriptionRect;
	
	private Rect progressBarBorderRect;
	private Rect progressBarRect;
	
	/// <summary>
	/// Load progress plus 0.1, used for both the bar width and the material.
	/// </summary>
	private float visibleProgress;
	private bool transitionToGame;
	private AsyncOperation loadOperation;
	
	public static LoadingScreen Singleton;
	private Color labelColor;
	
	void Awake() {
		screenSize = new Vector2(Screen.width, Screen.height);
		iconTextures[0] = Resources.Load("Textures/Menu/loadingScreen") as Texture;
		
		// Only the first instance is kept across loads and gets the layout below.
		if (Singleton == null) {
            DontDestroyOnLoad(this);
            Singleton = this;
			
			iconSize = new Vector2(Screen.width * 0.015f, Screen.height * 0.045f);
			// A centred box 60% of the screen wide; e.g. on a 1000-wide screen x = 500 - 300 = 200
			// and width 600.
			objectiveRect = new Rect((screenSize.x * 0.5f) - (screenSize.x * 0.3f), screenSize.y * 0.2f, 2 * screenSize.x * 0.3f, screenSize.y * 0.2f);
			iconRect = new Rect(objectiveRect.x + (screenSize.x * 0.12f), objectiveRect.y + objectiveRect.height * 0.5f - iconSize.y * 0.5f, iconSize.x, iconSize.y);
			
			progressBarBorderRect = new Rect((screenSize.x * 0.5f) - (screenSize.x * 0.3f), screenSize.y * 0.85f, 2 * screenSize.x * 0.3f, screenSize.y * 0.1f);
			
			fullScreenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
        }
	}
	
	// Use this for initialization
	void Start () {
		// Hidden until a transition calls Show; OnGUI returns at once while the renderer is off.
		renderer.enabled = false;
		transitionToGame = false;
	}
	
	public void TransitionToGame() {
		transitionToGame = true;
		Show();
        
		loadOperation = Application.LoadLevelAsync(Indestructible<Globals>.Instance.GameScene);
		// Held back so the game scene starts only after the player taps through the objectives.
		loadOperation.allowSceneActivation = false;
	}
	
	public void TransitionToMenu() {
		transitionToGame = false;
		Show ();
		
		loadOperation = Application.LoadLevelAsync(Indestructible<Globals>.Instance.MenuScene);
		// Menu loads activate as soon as they finish.
		loadOperation.allowSceneActivation = true;
	}
	
	public void Close() {
		renderer.enabled = false;
	}

	/// <summary>
	/// Lets the pending load activate and resets the caption colour; the renderer is left on, and
	/// loadOperation must already be set by a transition.
	/// </summary>
	public void Hide() {
		Indestructible<AudioManager>.Instance.PlaySFX(SFX.ButtonEffect);
		
		loadOperation.allowSceneActivation = true;
		Indestructible<Globals>.Instance.ShopDialogCaption.normal.textColor = labelColor = Color.white;
	}

	public void Show() {
		if (transitionToGame) {
			Debug.Log("Mission-pool cleared");
			
			// A game load gets a fresh mission set before the objectives are drawn.
			MissionTracker.Singleton.ClearMissions();
			MissionTracker.Singleton.CreateMissions();
		}
		
		renderer.enabled = true;
		
		Indestructible<Globals>.Instance.ShopDialogCaption.normal.textColor = labelColor = Color.white;	
	}
	
	public void UpdateProgress(float progress) {
		renderer.material.SetFloat("_EffectTime", progress);
	}
	
	void DrawMissionObjectives() {
		const int OBAMOUNT = 3;
		for (int i = 0; i < OBAMOUNT; i++) {
			// Rows start at 10% of the screen height, one box height apart.
			objectiveRect.y = 0.1f * Screen.height + i * objectiveRect.height;
			iconRect.y = objectiveRect.y + objectiveRect.height * 0.5f - iconSize.y * 0.5f;
			
			GUI.Box(objectiveRect, string.Empty, Indestructible<Globals>.Instance.ShopItemBackground);
			
			descriptionRect = iconRect;
			descriptionRect.x += iconRect.width + iconRect.width * 1.8f;
			descriptionRect.width = objectiveRect.width * 0.7f;
			GUI.Box(descriptionRect, MissionTracker.Singleton.GetDescriptionOfMission(i), Indestructible<Globals>.Instance.ObjectiveDescription);
			
			GUI.Box(iconRect, "200", Indestructible<Globals>.Instance.BadgeLabel);
		}
	}

	void OnGUI () {
		if (!renderer.enabled) {
			return;
		}
		
		// Unity's async progress stops at 0.9 while activation is held back, so adding 0.1 lets
		// the bar fill at that point.
		visibleProgress = loadOperation.progress;
		visibleProgress += 0.1f;
		UpdateProgress(visibleProgress);
		
		// Hide loadingscreen by touching
		if (Input.touches.Length > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				touchPosition = Input.GetTouch(0).position;
				touchPosition.y = screenSize.y - touchPosition.y;
				// 0.9 is where a load with activation held back is ready.
				if (loadOperation.progress >= 0.9f) {
					Hide();
				}
			}
		}
		if (Input.GetMouseButtonDown(0) && loadOperation.progress >= 0.9f) {
			Hide();
		}
		
		// Draw loading screen on game-loading only
		if (!transitionToGame) {
			return;
		}
		
		GUI.DrawTexture(fullScreenRect, iconTextures[0], ScaleMode.StretchToFill);
		
		progressBarRect = progressBarBorderRect;
		progressBarRect.width = visibleProgress * progressBarBorderRect.width;
		
		// Border and fill while loading; once full, the filled rect carries the tap prompt.
		if (visibleProgress < 1.0f) {
			GUI.Box(progressBarBorderRect, string.Empty, Indestructible<Globals>.Instance.ShopItemBackground);
			GUI.Box(progressBarRect, string.Empty, Indestructible<Globals>.Instance.ProgressBarFilled);
		}
		else {
			GUI.Box(progressBarRect, "Tap to continue!", Indestructible<Globals>.Instance.ShopDialogCaption);
		}
		
		DrawMissionObjectives();
		
		// 1.2 plus a sine makes the prompt's alpha swing between 0.2 and 2.2, so it pulses.
		labelColor.a = 1.2f + Mathf.Sin(Time.timeSinceLevelLoad * 4);
		Indestructible<Globals>.Instance.ShopDialogCaption.normal.textColor = labelColor;
		
		// objectiveRect still holds the third row, at y = 0.1 + 2 * 0.2 = 0.5 of the height, so
		// this moves the caption to the top edge.
		objectiveRect.y -= screenSize.y * 0.5f;
		GUI.Box(objectiveRect, "Bonus objectives:", Indestructible<Globals>.Instance.BonusCaptionLabel);
	}
	// Update is called once per frame
	void Update () {
	}
}
