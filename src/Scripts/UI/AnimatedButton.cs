/*
 * Animates a GUITexture button between its starting position and a Destination, with a fade and an
 * optional text label. Show and Hide set the direction and restart a delay. Update runs on real
 * time: it waits out the delay, then flies and fades the button in, or back out, a little each
 * frame. Touches count only once the button has fully arrived.
 */
using UnityEngine;

public class AnimatedButton : MonoBehaviour {
	private Vector2 designerResolution = new Vector2(800, 480);

	public  Vector3		Destination;
	public  float    	delay;
	public  bool	 	visible;
	public  float		speedOfMovement = 4f;
	public  float 	  	Alpha = 0.5f;
	
	private Vector3		toTarget;
	private Vector3 	originalPosition;
	
	private float	 	time;
	private float		lastUpdateTime;
	private Rect     	hitBox;
	private Color		buttonColor;
	
	//NGui Button feel
	private Vector3 offset = new Vector3( 0.5f, 0.5f, 0.5f );
	private float distanceLimit = 0.0001f;

	public ButtonType Action;

	public bool ShowText;
	private GUIText label;
	private GameObject textAnchor;
	public string Text;
	
	protected void Start() {

        originalPosition = transform.position;
		lastUpdateTime = Time.realtimeSinceStartup;
		// Adds the texture's size relative to an 800×480 design screen and subtracts its size
		// relative to the real screen; a 100-pixel-wide texture on a 1600-pixel-wide screen adds
		// 0.125 - 0.0625 = 0.0625 to the x scale.
		transform.localScale = new Vector3(
			( guiTexture.pixelInset.width / designerResolution.x) + transform.localScale.x - (guiTexture.pixelInset.width / Screen.width),
			( guiTexture.pixelInset.height / designerResolution.y) + transform.localScale.y - (guiTexture.pixelInset.height / Screen.height),
			1f);

		if( !label )
			CreateLabel ();
		else {
			label.font = Globals.Instance.IngameButtonStyle.font;
			label.fontSize = Globals.Instance.IngameButtonStyle.fontSize;
			label.anchor = Globals.Instance.IngameButtonStyle.alignment;
			label.alignment = TextAlignment.Center;
			label.text = Text;
			label.color = Color.clear;
		}
		
	    buttonColor = guiTexture.color;
		visible = false;
		
		guiTexture.color = Color.clear;
		Hide ();
    }
	
	public void Show() {
		// The delay is in milliseconds, since Update subtracts deltaTime*1000; a delay of 300
		// holds the button for 0.3 real seconds.
		this.time = delay;
		this.visible = true;
	}
	
	public void Hide() {
		this.time = delay;
		this.visible = false;
	}

	public void SetColor( Color newColor )
	{
		buttonColor = newColor;
	}
	
	public bool IsTouchedBy( Vector2 lastTouch ) {
		// Exact equality holds only after Update has snapped the button onto its target, so a
		// moving button ignores touches.
		if( transform.position == Destination + offset ) {
			if( guiTexture.HitTest( lastTouch ) ) {
				return true;
			}
		}
		
		return false;
	}

	void CreateLabel () {
		textAnchor = new GameObject ("Textlabel");
		textAnchor.transform.parent = this.transform;
		textAnchor.transform.localPosition = new Vector3 (0.0f, -0.1f, 2.0f);
				
		label = textAnchor.AddComponent<GUIText>();
		label.font = Globals.Instance.IngameButtonStyle.font;
		label.fontSize = Globals.Instance.IngameButtonStyle.fontSize;
		label.anchor = Globals.Instance.IngameButtonStyle.alignment;
		label.alignment = TextAlignment.Center;
		label.text = Text;
		label.color = Color.clear;
	}

	public void SetText( string newText ) {
		if (!label) {
			CreateLabel();
		}
		Text = newText;
		label.text = Text;
	}
	
	protected void Update() {
		// real time, so buttons fly in at any frame rate and while the game is paused
		float deltaTime = Time.realtimeSinceStartup - lastUpdateTime;
		lastUpdateTime = Time.realtimeSinceStartup;
		if(visible) {
			if(time > 0) {
				time -= deltaTime * 1000;
				return;
			} else {
				toTarget = Destination + offset - transform.position;
				// Within 0.01 units (0.0001 squared) the button snaps onto the target; the fixed
				// 0.004 step makes sure it gets there instead of easing forever.
				if(toTarget.sqrMagnitude < distanceLimit) {
					transform.position = Destination + offset;
				} else {
					transform.position +=  toTarget * deltaTime * speedOfMovement 
									+ 0.004f * toTarget.normalized;
				}
				
				// Fades in at 5 alpha per second up to Alpha, so the default 0.5 is reached in 0.1
				// s.
				buttonColor.a = Mathf.Min(buttonColor.a + 5f * deltaTime, Alpha);
			}
		} else {
			if(time > 0) {
				time -= deltaTime * 1000;
				return;
			} else {
				// Already home and invisible, so nothing is written this frame.
				if(transform.position == originalPosition && buttonColor.a == 0f) {
					// fast out
					return;
				} else { 
					toTarget = originalPosition - transform.position;
					if(toTarget.sqrMagnitude < distanceLimit) {
						transform.position = originalPosition;
					} else {
						// The return speed grows with the squared distance from the destination
						// plus 0.1, so the button leaves slowly and speeds up as it goes.
						transform.position += toTarget.normalized * ((Destination - transform.position + offset).sqrMagnitude + 0.1f ) * deltaTime * speedOfMovement 
									+ 0.004f * toTarget.normalized;
					}
				}
				
				if(buttonColor.a == 0f) {
					// fast out
					return;
				} else {
					buttonColor.a = Mathf.Max(buttonColor.a - 5f * deltaTime, 0f);
				}
			}
		}
		label.color = ShowText ? buttonColor * 2.5f : Color.clear;
		guiTexture.color = buttonColor;
	}
}
