/*
 * Tracks the player's health against a purchasable maximum and shows it as a text label, a _Fill
 * shader value and a pulsing icon. Refill and Penalty change health, refresh the label and fill,
 * speed up the pulse and start a highlight that Update fades out. When Penalty brings health to
 * zero, it freezes the racer, restores the default time settings and hides the HUD. It also sets
 * gameOver, after which later penalties only play the collision sound.
 */
using UnityEngine;

public class HealthDisplay : MonoBehaviour {
  public static HealthDisplay Instance;
  public Material AnimatedIconMaterial, HealthBarMaterial;
  public GUIText HealthLabel;

  private float healthValue;
  private float maxValue;
  private float healthPulseSpeed;
  private float healthPulse;
  private float addHealthHighlight;
  private bool gameOver;

  // Use this for initialization
  void Start () {
    Instance = this;
    // A stored maximum of 0 counts as unset; it is replaced by 100 and saved so later reads see
    // it.
    if (UserPurchases.Values.MaxHealthValue == 0.0f) {
      UserPurchases.Values.MaxHealthValue = 100.0f;
      UserPurchases.Save();
    }
    maxValue = UserPurchases.Values.MaxHealthValue;
    healthValue = maxValue;
    healthPulseSpeed = 1.0f;
    HealthLabel.fontSize = (int)(Screen.height / 26.0f);
    HealthLabel.text = healthValue.ToString() + "/" + maxValue.ToString();
    HealthBarMaterial.SetFloat("_Fill", healthValue / maxValue);
    addHealthHighlight = 0.0f;
    gameOver = false;
  }

  void flashColors() {
    addHealthHighlight = 1.5f;
  }

  public void Refill(float bonus) {
    flashColors();
    // At full health the bonus is ignored, but the highlight still flashes.
    if (healthValue >= maxValue)
      return;
    // Clamped to the maximum: health 90, max 100 and bonus 25 give 100.
    healthValue = Mathf.Min(healthValue + bonus, maxValue);
      healthPulseSpeed += 10.0f;
    HealthLabel.text = healthValue.ToString() + "/" + maxValue.ToString();
    HealthBarMaterial.SetFloat("_Fill", healthValue / maxValue);
  }

    public void Penalty(float malus)
    {
        // The sound plays before the gameOver check, so it is heard even after the game ends.
        Indestructible<AudioManager>.Instance.PlaySFX(SFX.CollisionEffect);
        if (gameOver)
            return;
        flashColors();
        // Clamped at zero so the label and fill never go negative.
        healthValue = Mathf.Max(healthValue - malus, 0.0f);
        healthPulseSpeed += 50.0f;
        HealthLabel.text = healthValue.ToString() + "/" + maxValue.ToString();
        HealthBarMaterial.SetFloat("_Fill", healthValue / maxValue);
        if (healthValue <= 0.0f)
        {
            Singleton<RacerBehaviour>.Instance.FreezeControls();

            // Restores the normal time scale and physics step, so a slow motion still running when
            // health ends does not carry on.
            Time.timeScale = Indestructible<Settings>.Instance.DefaultTimeScale;
            Time.fixedDeltaTime = Indestructible<Settings>.Instance.DefaultFixedDeltaTime;
            
            Singleton<FollowerCamera>.Instance.HideHUD();
            gameOver = true;
        }
    }

  public void Hide() {
    renderer.enabled = false;
    HealthLabel.guiText.enabled = false;
    MeshRenderer[] children = GetComponentsInChildren<MeshRenderer>();
    for (int i = 0; i < children.Length; ++i) {
      children[i].enabled = false;
    }
  }

  public float GetHealthAmount() {
    return healthValue;
  }

  public void SetColor(Color newColor) {

  }

  // Update is called once per frame
  void Update () {
    // The phase wraps back to 0 once it passes 2π.
    if (healthPulse > 2.0f * Mathf.PI) {
      healthPulse = 0.0f;
    }
    // Speed decays 10% per frame down to a floor of 4, so a penalty's burst fades: 4 + 50 = 54
    // becomes 48.6 on the next frame.
    healthPulseSpeed = Mathf.Max(4.0f, healthPulseSpeed * 0.9f);
      healthPulse += Time.deltaTime * 4.0f * healthPulseSpeed;
    AnimatedIconMaterial.SetFloat("_Pulse", healthPulse);
    
    if (addHealthHighlight > 0.0f) {
      // Drops by 2 per second, so the 1.5 highlight fades in 0.75 s; it may end slightly below
      // zero.
      addHealthHighlight -= 2.0f * Time.deltaTime;
    }

    HealthBarMaterial.SetFloat("_Shade", addHealthHighlight);
    HealthBarMaterial.SetFloat("_Glow", addHealthHighlight);
  }
}
