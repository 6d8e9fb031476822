/*
 * A ValueIcon version of health: Refill and Penalty change health and flash the ring. Update fades
 * the flash and, the first time health is at or below zero, restores the default time settings and
 * opens the game-over screen.
 */
using UnityEngine;

public class HealthMeter : ValueIcon {
  private bool gameOver;
  private float healthValue, maxHealth;
  private Color colorOfText;

  public static HealthMeter Instance;
  
	// Use this for initialization
	void Start () {
    base.Start();
    Instance = this;
    gameOver = false;
    // Health starts at ValueIcon's maxValue, which base.Start has already prepared.
    Value = healthValue = maxHealth = maxValue;
  }

  void flashColors() {
    outerColor.a = outerColor.g = outerColor.b = 1.0f;
    colorOfText.r = 1.0f;
  }

  public void Refill(float bonus) {
    flashColors();
    healthValue += bonus;
    Value = healthValue;
  }

  public void Penalty(float malus) {
    flashColors();
    healthValue -= malus;
    Value = healthValue;
  }

	// Update is called once per frame
  void Update () {
    // Once set, this stops all further updates, so the game-over screen opens only once.
    if (gameOver)
      return;

    outerColor.b = Mathf.Max(outerColor.b - Time.deltaTime, 0.0f);
    outerColor.g = Mathf.Max(outerColor.g - Time.deltaTime, 0.0f);
    outerColor.a = Mathf.Max(outerColor.a - Time.deltaTime, 0.235f);

    if (healthValue <= 0.0f) {
          gameOver = true;
		Time.timeScale = Indestructible<Settings>.Instance.DefaultTimeScale;
        Time.fixedDeltaTime = Indestructible<Settings>.Instance.DefaultFixedDeltaTime;
        InGameMenu.Instance.ShowGameOverScreen();
      }
  }
}
