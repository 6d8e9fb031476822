using UnityEngine;

// RacerBehaviour counts the hit and takes the health; the obstacle itself only breaks on a shield.
public class Obstacle : InGameObject
{
	private void OnTriggerEnter(Collider other)
	{
		collide(other);
	}

	protected void collide(Collider other)
	{
		if (other.tag == "Player" && Singleton<RacerBehaviour>.Instance.ShieldTimeLeft > 0) {
			Disable();
		}
	}
}
