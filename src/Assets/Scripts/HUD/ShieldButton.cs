/*
 * A ValueButton that spends stored shield seconds. A touch or the S key, with at least
 * ShieldDuration stored, starts a cooldown, deducts the time, updates the fill and turns on the
 * racer's shield.
 */
using UnityEngine;

public class ShieldButton : ValueButton {
  public static float ShieldDuration = 4.0f;

  public static ShieldButton Instance;

  // Use this for initialization
  void Start() {
    base.Start();
    Instance = this;
    UserPurchases.Save();
    Value = UserPurchases.Values.ShieldLeftInSeconds;
    // Cyan given in 0 to 255 channels, divided down to Unity's 0 to 1 range.
    transform.renderer.material.SetColor("_Color", new Color(0.0f, 255.0f, 255.0f, 255.0f) / 255.0f);
  }

  private void enableShield(float durationInSeconds) {
    EnableCooldown(durationInSeconds);
    UserPurchases.Values.ShieldLeftInSeconds -= durationInSeconds;
    Value = UserPurchases.Values.ShieldLeftInSeconds;
    Singleton<RacerBehaviour>.Instance.EnableShield(durationInSeconds);
  }

  protected override void onTouch() {
    // With 6 seconds stored, one use leaves 2, and further touches do nothing.
    if (UserPurchases.Values.ShieldLeftInSeconds >= ShieldDuration)
      enableShield(ShieldDuration);
  }

  void Update() {
    base.Update();
    if (Input.GetKeyDown(KeyCode.S))
      onTouch();
  }
}
