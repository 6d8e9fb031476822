/*
 * On entry by the Player-tagged racer, adds a coin, plays its effect and sound, then hides itself.
 */
using UnityEngine;

public class Coin : InGameObject
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Player") {
			return;
		}

		CoinDisplay.Instance.AddCoinAmount(1);
		Singleton<Effects>.Instance.PlayCoinEffect();
		Indestructible<AudioManager>.Instance.PlaySFX(SFX.CoinEffect);
		Disable();
	}
}
