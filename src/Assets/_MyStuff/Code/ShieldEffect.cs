/*
 * Shield visual. Enable sets a countdown; while it runs, the material alpha rises by 1 per second
 * up to about 0.7 and the object spins 120 degrees per second. Afterwards the alpha falls back to
 * 0, still spinning.
 */
using UnityEngine;

public class ShieldEffect : MonoBehaviour 
{
	#region Fields

	private float shieldTimeLeft;
	private Color currentColor = Color.white;

	public static ShieldEffect Instance;

	#endregion
	
	#region Methods

	private void Start()
	{
		// The shield starts fully transparent.
		currentColor.a = 0;
		renderer.material.SetColor("_Color", currentColor);
		shieldTimeLeft = 0;
		ShieldEffect.Instance = this;
	}

	public void Enable(float seconds)
	{
		shieldTimeLeft = seconds;
	}
	
	private void Update()
	{
		if (shieldTimeLeft > 0) {
			shieldTimeLeft -= Time.deltaTime;
			if (currentColor.a < .7f) {
				currentColor.a += Time.deltaTime;
				renderer.material.SetColor("_Color", currentColor);
			}
			transform.Rotate(0, Time.deltaTime * 120, 0);
		}
		else if (currentColor.a > 0) {
			currentColor.a -= Time.deltaTime;
			renderer.material.SetColor("_Color", currentColor);
			transform.Rotate(0, Time.deltaTime * 120, 0);
		}
	}

	#endregion
}
