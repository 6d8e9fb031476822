/*
 * Base for a menu page. It gathers its child AnimatedButtons in Start, shows or hides them all
 * together, and returns the first one a touch point hits, or null. Main and InGame screens show
 * themselves on start.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour {
	protected AnimatedButton[] buttons;
	
	public ScreenType Type;
	public bool Visible;
	
	public virtual void Start()
	{
		buttons	= GetComponentsInChildren<AnimatedButton>();
		
		if(Type == ScreenType.Main || Type == ScreenType.InGame)
			Show();
	}
	
	public virtual void Show()
	{
		for(int i = 0; i < buttons.GetLength(0); i++)
			buttons[i].Show();
		Visible	= true;
	}
	
	public virtual void Hide()
	{
		for(int i = 0; i < buttons.GetLength(0); i++)
			buttons[i].Hide();
		Visible	= false;
	}
	
	public virtual AnimatedButton PressedButton(Vector2 lastTouch)
	{
		for(int i = 0; i < buttons.GetLength(0); i++)
		{
			if(buttons[i].IsTouchedBy(lastTouch))
				return buttons[i];
		}
		return null;
	}
}
