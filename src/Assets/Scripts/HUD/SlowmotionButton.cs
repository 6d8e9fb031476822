/*
 * Spends stored slow-motion seconds the same way: a touch or the E key, with at least
 * SlowmotionDuration stored, starts the racer's slow motion, deducts the seconds from saved
 * purchases and updates the fill. No cooldown is started, so ValueButton accepts touches again at
 * once while Value is above zero.
 */
using UnityEngine;

/**
 * http://forum.unity3d.com/threads/107572-Sample-Project-Time-slot/page2?p=1883274#post1883274
 * */ 

public class SlowmotionButton : ValueButton {
  public static float SlowmotionDuration = 3.0f;

  public static SlowmotionButton Instance;

  // Use this for initialization
  void Start() {
    base.Start();
    Instance = this;
    UserPurchases.Save();
    Value = UserPurchases.Values.SlowMotionLeftInSeconds;
    // Yellow given in 0 to 255 channels, divided down to Unity's 0 to 1 range.
    transform.renderer.material.SetColor("_Color", new Color(254.0f, 245.0f, 0.0f, 255.0f) / 255.0f);
  }

  private void beginSlowMotion(float durationInSeconds) {
    Singleton<RacerBehaviour>.Instance.EnableSlowMotion(durationInSeconds);
    UserPurchases.Values.SlowMotionLeftInSeconds -= durationInSeconds;
    Value = UserPurchases.Values.SlowMotionLeftInSeconds;
  }

  protected override void onTouch() {
    // With 7 seconds stored, two uses leave 1, which is below 3, so further touches do nothing.
    if (UserPurchases.Values.SlowMotionLeftInSeconds >= SlowmotionDuration)
      beginSlowMotion(SlowmotionDuration);
  }

  void Update() {
    base.Update();
    if (Input.GetKeyDown(KeyCode.E))
      onTouch();
  }
}
