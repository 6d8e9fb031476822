/*
 * Base class for circular HUD buttons. ScreenPosition, from -1 to 1, is turned into pixels for hit
 * tests and written into the material's _Rect. Value drives a _Fill shader value capped at 1.
 * Update either counts down a cooldown, shown through _Cooldown, or, once the cooldown is over and
 * Value is positive, checks taps and clicks and calls the overridable onTouch.
 */
using UnityEngine;

public class ValueButton : MonoBehaviour {
    public Vector2 ScreenPosition;
    private Vector2 pixelPosition;
    private float hitRadius; //in pixels
    private float coolDown;
  private float maxCoolDown;
  public float maxValue = 30.0f;
  private float originalInnerAlpha, originalOuterAlpha;
  private float currentValue;

	// Use this f orinitialization
	protected void Start () {
    // Maps -1..1 to pixels: on an 800-pixel-wide screen, x 0.5 gives 400 + 200 = 600.
    pixelPosition.x = Screen.width * 0.5f + ScreenPosition.x * Screen.width * 0.5f;
    pixelPosition.y = Screen.height * 0.5f + ScreenPosition.y * Screen.height * 0.5f;
    // Compared with squared distances, so the effective radius is about 59 pixels.
    hitRadius = 3500.0f;
    Vector4 rect = transform.renderer.material.GetVector("_Rect");
    // Keeps _Rect's width and height, centers it horizontally on ScreenPosition and raises it by a
    // quarter of its height.
    transform.renderer.material.SetVector("_Rect", new Vector4(ScreenPosition.x - rect.z * 0.5f, ScreenPosition.y + rect.w * 0.25f, rect.z, rect.w));
    transform.renderer.material.SetFloat("_Cooldown", 0.0f);
  }

  protected virtual void onTouch() { }

  public float Value {
    get {
      return currentValue;
    }
    set {
      currentValue = value;
      // Value 15 with max 30 gives a fill of 0.5; values at or above the maximum fill completely.
      if (currentValue >= maxValue)
	transform.renderer.material.SetFloat("_Fill", 1.0f);
      else
	       transform.renderer.material.SetFloat("_Fill", currentValue / maxValue);
    }
  }

  public void EnableCooldown(float seconds) {
    maxCoolDown = coolDown = seconds;
  }

  private void handleTouch() {
    if (Input.touches.Length > 0) {
      foreach (Touch aTouch in Input.touches) {
	    // Only touches ending this frame count, so a tap fires once, on release.
	    if (aTouch.phase != TouchPhase.Ended)
	      continue;

	    if ((aTouch.position - pixelPosition).sqrMagnitude < hitRadius) {
	      onTouch();
	    }
      }
    }

    // A left mouse press this frame goes through the same radius test.
    if (Input.GetMouseButtonDown(0)) {
      Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
      if ((mousePosition - pixelPosition).sqrMagnitude < hitRadius) {
	onTouch();
      }
    }
  }
	
	// Update is called once per frame
    protected void Update () {
        if (coolDown > 0.0f)
        {
            // Dividing by timeScale counts real time, so the cooldown does not stretch during slow
            // motion.
            coolDown -= Time.deltaTime / Time.timeScale;
            transform.renderer.material.SetFloat("_Cooldown", coolDown / maxCoolDown);
        }
        else
        {
            // Buttons with nothing left ignore all input.
            if (Value > 0.0f)
                handleTouch();
        }
    }
}
