using UnityEngine;

// Everything placed on the track. TrackNode enables and resets them when it deals the sections anew.
public class InGameObject : MonoBehaviour
{
	public void Enable()
	{
		renderer.enabled = true;
		collider.enabled = true;
	}

	public void Disable()
	{
		renderer.enabled = false;
		collider.enabled = false;
	}

	public virtual void Reset()
	{
	}
}
