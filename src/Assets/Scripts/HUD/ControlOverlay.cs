/*
 * Draws two steering arrows and turns touches in the lower part of the screen into sideways
 * movement of the racer, but only while tilt control is off and the in-game screen is active.
 * BuildArrows places eight vertices per arrow around the object's position. FixedUpdate reads
 * touches and the A and D keys to set each arrow's alpha, then rebuilds the geometry. Render emits
 * the vertices inside a GL.QUADS batch that the caller opens.
 */
using UnityEngine;  //necessary for Monobehaviour

public class ControlOverlay : MonoBehaviour {
    public Color colorOfBar;    //The color of the bar
  public float widthOfArrows = 0.1f;
  public float heightOfArrows = 0.2f;
  public float horizontalGapBetweenArrows = 0.2f;
  public float verticalGapWithinArrows = 0.1f;
  private Vector3[] leftArrow = new Vector3[8];
  private Vector3[] rightArrow = new Vector3[8];

  private Color leftArrowColor, rightArrowColor;

  private Vector2 screenSize;

  private void BuildArrows() {
    // Vertices 0 to 3 form the upper quad of the left arrow; the extra 0.1 puts its lower inner
    // corner left of vertex 1, so the quad slants.
    leftArrow[0].x = transform.position.x - horizontalGapBetweenArrows*0.5f - 0.1f;
    leftArrow[0].y = leftArrow[3].y = transform.position.y + verticalGapWithinArrows;

    leftArrow[3].x = leftArrow[0].x - widthOfArrows;

    leftArrow[2].y = leftArrow[1].y = transform.position.y + verticalGapWithinArrows + heightOfArrows;

    leftArrow[1].x = transform.position.x - horizontalGapBetweenArrows*0.5f;
    leftArrow[2].x = leftArrow[1].x - widthOfArrows;

    // Vertices 4 to 7 mirror 0 to 3 across the object's y, giving a chevron that points left.
    for (int i = 4; i < 8; ++i) {
      leftArrow[i] = leftArrow[i - 4];
      leftArrow[i].y = transform.position.y - (leftArrow[i - 4].y - transform.position.y);
    }

    // The right arrow mirrors the left one across the object's x.
    for (int i = 0; i < 8; ++i) {
      rightArrow[i] = leftArrow[i];
      rightArrow[i].x = transform.position.x + (transform.position.x - leftArrow[i].x);
    }

    // FixedUpdate reads this cached size to decide which screen region each touch falls in.
    screenSize = new Vector2(Screen.width, Screen.height);
  }

  void Start() {
    BuildArrows();
    
    leftArrowColor = rightArrowColor = colorOfBar;
  }

  public void Render() {
      // Only vertices and colors are sent here; HUD.Render surrounds this call with
      // GL.Begin(GL.QUADS) and GL.End.
      if (! Indestructible<Settings>.Instance.UseTiltControl && Menu.Instance.ActiveScreenType == ScreenType.InGame) {
	GL.Color(leftArrowColor);
	for (int i = 0; i < 8; ++i)
	  GL.Vertex(leftArrow[i]);
	GL.Color(rightArrowColor);
	for (int i = 0; i < 8; ++i)
	  GL.Vertex(rightArrow[i]);
      }
  }

  private void FixedUpdate() {
    if (! Indestructible<Settings>.Instance.UseTiltControl && Menu.Instance.ActiveScreenType == ScreenType.InGame) {
      if (Input.touches.Length > 0) {
	foreach (Touch aTouch in Input.touches) {
	  // Only touches in the bottom 30% steer: on a 1920x1080 screen, a touch at (1200, 200) is
	  // below 324 and right of 960, so it moves the racer by +1.5.
	  if (aTouch.position.y < screenSize.y * 0.3) {
	    if (aTouch.position.x > screenSize.x * 0.5f) {
	    rightArrowColor.a = 0.8f;
	    Singleton<RacerBehaviour>.Instance.SetXAxisMovement(1.5f);
	    }
	    else {
	    leftArrowColor.a = 0.8f;
	    Singleton<RacerBehaviour>.Instance.SetXAxisMovement(-1.5f);
	    }
	  }
	}
      }
      else {
	// Both arrows dim to 0.4 only when nothing touches the screen.
	rightArrowColor.a = leftArrowColor.a = 0.4f;
      }

      // The A and D keys only brighten the arrows; they do not move the racer here.
      if (Input.GetKey(KeyCode.A)) {
	leftArrowColor.a = 0.8f;
      }
      if (Input.GetKey(KeyCode.D)) {
	rightArrowColor.a = 0.8f;
      }

      // Rebuilt every fixed step so the arrows follow the object's transform.
      BuildArrows();
    }
  }
}
