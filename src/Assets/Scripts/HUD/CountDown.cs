/*
 * Shows the racer's forward speed on a ValueIcon ring, or the remaining slow-motion time while
 * slow motion runs. Refill and Penalty flash the ring by raising outerColor, and Update fades the
 * flash every frame.
 */
using UnityEngine;

public class CountDown : ValueIcon {
  public static CountDown Instance;

  private float normalTimeValue;
  private float slowmotionTimeValue;
  private float maxTime;
  private Color colorOfText;
  private bool slowmotionEnabled;

  private void Start() {
    base.Start();
    Instance = this;
    // The configured maximum is kept here so it can be restored once slow motion ends.
    maxTime = maxValue;
  }

  public void Refill(float seconds) {
    flashColors();
    normalTimeValue += seconds;
    Value = normalTimeValue;
  }

  public void Penalty(float seconds) {
    flashColors();
    normalTimeValue -= seconds;
    Value = normalTimeValue;
  }

  private void flashColors() {
    outerColor.a = outerColor.g = outerColor.b = 1.0f;
    colorOfText.r = 1.0f;
  }

  public void ShowSlowmotion(float seconds) {
    maxValue = seconds;
    slowmotionTimeValue = seconds;
    slowmotionEnabled = true;
    outerColor.g = 0.9f;
    outerColor.a = 0.8f;
  }

  private void Update() {
    // Red fades toward 1 - timeScale, so the ring stays tinted while time is slowed; alpha bottoms
    // out at 0.235.
    outerColor.r = Mathf.Max(outerColor.r - Time.deltaTime, 1.0f - Time.timeScale);
    outerColor.b = Time.timeScale;
    outerColor.g = 1.0f;
    outerColor.a = Mathf.Max(outerColor.a - Time.deltaTime, 0.235f);


    if (slowmotionEnabled) {
          // Dividing by timeScale counts real seconds: at timeScale 0.5 with deltaTime 0.01, 0.02
          // is subtracted.
          slowmotionTimeValue -= Time.deltaTime / Time.timeScale;
	  Value = slowmotionTimeValue;
	  if (slowmotionTimeValue <= 0.0f) {
	    slowmotionEnabled = false;
	    maxValue = maxTime;
	  }
    }
    else {
      // The shown value is the forward velocity times 5.
      Value = Singleton<RacerBehaviour>.Instance.rigidbody.velocity.z * 5.0f;
    }
  }
}
