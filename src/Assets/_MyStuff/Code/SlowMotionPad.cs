/*
 * Pad that, when the Player-tagged object enters, disables its own collider and starts racer slow
 * motion for DurationOfSlowmotion seconds.
 */
using UnityEngine;

public class SlowMotionPad : InGameObject
{
	private void OnTriggerEnter(Collider other) 
	{
		if (other.tag != "Player") {
			return;
		}

		collider.enabled = false;
		Singleton<RacerBehaviour>.Instance.EnableSlowMotion(DurationOfSlowmotion);
	}

	public float DurationOfSlowmotion = 3;
}
