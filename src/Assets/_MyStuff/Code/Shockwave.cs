/*
 * Shockwave projectile. Fire places it at the owner's z and shows it for timeToLive seconds.
 * Update moves it ahead of the owner at 20 units per second and fades its alpha to zero, hiding it
 * once age runs out. Obstacles it touches are disabled, with a hit effect and a camera shake.
 */
using UnityEngine;

public class Shockwave : MonoBehaviour {
	private float age;
	private float travelSpeed;

	public float timeToLive;

	public ParticleSystem hitEffect;
	public RacerBehaviour owner;
	public FollowerCamera followerCam;

	private bool alive;

	private Vector3 positionChange;
	private Color shockwaveColor = Color.green;

	public void Fire () {
		positionChange = transform.position;
		positionChange.z = owner.rigidbody.position.z;
		transform.position = positionChange;
		renderer.enabled = true;
		shockwaveColor.a = 1;
		age = timeToLive;
	}

	void Start () {
		renderer.enabled = false;
	}

	void Update () {
		if (age <= 0) {
			alive = false;
			renderer.enabled = false;
			return;
		}

		age -= Time.deltaTime;
		positionChange = transform.position;
		// The distance ahead is 20 × elapsed time, e.g. timeToLive 2 with 0.5 s left puts it 30
		// units ahead.
		positionChange.z = owner.rigidbody.position.z + (timeToLive * 20) - 20 * age;
		transform.position = positionChange;

		shockwaveColor.a = age / timeToLive;
		renderer.material.color = shockwaveColor;
	}

	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Obstacle") {
			float rot = other.gameObject.transform.eulerAngles.x - 270;

			// The hit effect's rotation combines the camera roll and the obstacle's x angle,
			// converted to radians.
			hitEffect.startRotation = Mathf.Deg2Rad * (followerCam.transform.eulerAngles.z + rot + 90);
			particleSystem.Play();
			hitEffect.Play();
			followerCam.Shake(.8f);

			other.gameObject.GetComponent<InGameObject>().Disable();
		}
	}
}
