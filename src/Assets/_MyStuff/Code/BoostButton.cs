/*
 * Boost button that spends stored boost seconds: each touch, or the Q key, asks the racer for a
 * 3-second boost and takes those seconds off the saved balance, which the inherited Value then
 * shows.
 */
using UnityEngine;

public class BoostButton : ValueButton
{

	public static BoostButton Instance;

	// Use this for initialization
	private new void Start () {
		base.Start();
		BoostButton.Instance = this;
		// On every Start the saved balance is set to 30 seconds and saved before it is copied into
		// Value.
		UserPurchases.Values.BoostLeftInSeconds = 30;
		UserPurchases.Save();
		Value = UserPurchases.Values.BoostLeftInSeconds;
		transform.renderer.material.SetColor("_Color", new Color(0, 210, 0, 255) / 255);
	}

	private void beginBoost(float durationInSeconds)
	{
		Singleton<RacerBehaviour>.Instance.EnableBoost(durationInSeconds);
		UserPurchases.Values.BoostLeftInSeconds -= durationInSeconds;
		Value = UserPurchases.Values.BoostLeftInSeconds;
	}

	protected override void onTouch()
	{
		beginBoost(3f);
	}

    void Update()
    {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Q))
            onTouch();
    }
}
