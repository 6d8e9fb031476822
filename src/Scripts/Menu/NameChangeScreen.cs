/*
 * Lets the player edit their name in an IMGUI text field and save it. Show enables the field and
 * Hide removes it. Each edit goes straight into UserPurchases.Values, and Save persists the name
 * and returns to Settings through Menu.Instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NameChangeScreen : MenuScreen 
{
	public GUIStyle NameChangeTextFieldStyle;
	public GUIStyle SaveButtonStyle;
	
	private bool _showNameField;
	private string _playerName;
	private bool _active;
	private Rect _nameChangeTextFieldRect;
	private Rect _saveButtonRect;
	
	void OnGUI()
	{
		if(_active && _showNameField)
		{
			GUI.SetNextControlName("NameTextField");
			GUI.FocusControl("NameTextField");
			
			// Input is capped at 16 characters. Newlines are stripped, and the name is stored only
			// on frames where the field changed.
			_playerName = GUI.TextField(_nameChangeTextFieldRect, _playerName, 16, NameChangeTextFieldStyle);
			
			if (GUI.changed)
			{
				_playerName = _playerName.Replace("\n", string.Empty);
				UserPurchases.Values.PlayerName = _playerName;
			}
			if (GUI.Button(_saveButtonRect, "Save", SaveButtonStyle))
			{	
				UserPurchases.Save();
				
				Menu.Instance.ShowScreen(ScreenType.Settings);
				
				// Keeps the field off until Show is called again.
				_showNameField = false;
			}
		}
	}
	
	// Use this for initialization
	private void Start () 
	{
		UserPurchases.Load();
		
		// A missing stored name falls back to "Pilot".
		_playerName = UserPurchases.Values.PlayerName ?? "Pilot";
		
		CreateRects();
		
		_active = true;
		
		NameChangeTextFieldStyle.fontSize = Indestructible<Globals>.Instance.IngameButtonStyle.fontSize;
		SaveButtonStyle.fontSize = Indestructible<Globals>.Instance.IngameButtonStyle.fontSize;
		
		base.Start();
	}
	
	// Update is called once per frame
	private void Update () 
	{
		
	}
	
	public void Activate()
	{
		_active = true;
	}
	
	public override void Show()
	{
		_active 		= true;
		
		_showNameField	= true;
		
		base.Show();
		
	}
	
	public override void Hide()
	{
		_active = false;
		base.Hide();
	}
	
	private void CreateRects()
	{
		float rectWidth = Screen.width / 3.0f;
		float rectHeight = 120.0f;
		// On a 1920 by 1080 screen the field is 640 by 120 at x 640, y 420. The save button is 225
		// by 216 at x 847.5, y 540 + 108 = 648.
		_nameChangeTextFieldRect = new Rect((Screen.width / 2.0f) - (rectWidth / 2.0f), (Screen.height / 2.0f) - rectHeight, rectWidth, rectHeight);
		float saveButtonWidth = 225;
		float reduceHeight = 5f;
		_saveButtonRect = new Rect((Screen.width / 2.0f) - (saveButtonWidth / 2.0f), _nameChangeTextFieldRect.yMax + (Screen.height * 0.1f), saveButtonWidth, Screen.height / reduceHeight);
	}
}
