/*
 * Start records the racer's z offset. Each LateUpdate keeps x and y from the start and moves z
 * with the racer, adding a decaying random shake. Stop freezes the camera in place. OnPostRender
 * draws the HUD until HideHUD, which also hides the coin and health displays.
 */
using UnityEngine;

// The game camera: follows the racer along the tube at the distance it starts with.
public class FollowerCamera : Singleton<FollowerCamera>
{
	private Vector3 restPosition;
	private float distance;
	private float shakeIntensity;
	private bool following = true;
	private bool hudVisible = true;

	private void Start()
	{
		restPosition = transform.position;
		distance = restPosition.z - Singleton<RacerBehaviour>.Instance.transform.position.z;
	}

	private void LateUpdate()
	{
		if (!following) {
			return;
		}

		restPosition.z = Singleton<RacerBehaviour>.Instance.transform.position.z + distance;
		transform.position = restPosition
			+ new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * shakeIntensity * 0.1f;
		shakeIntensity = Mathf.Max(0, shakeIntensity - Time.deltaTime * 2);
	}

	public void Shake(float intensity)
	{
		shakeIntensity = Mathf.Max(shakeIntensity, intensity);
	}

	public void Stop()
	{
		following = false;
	}

	public void HideHUD()
	{
		hudVisible = false;
		CoinDisplay.Instance.Hide();
		HealthDisplay.Instance.Hide();
	}

	private void OnPostRender()
	{
		if (hudVisible) {
			HUD.Instance.Render();
		}
	}
}
