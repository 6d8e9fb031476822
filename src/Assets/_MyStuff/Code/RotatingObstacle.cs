/*
 * Obstacle that spins about its z axis at RotationSpeed degrees per second. Trigger hits on its
 * own collider and on child PrimitiveTrigger parts both go to the inherited collide.
 */
using UnityEngine;

public class RotatingObstacle : Obstacle, ITriggerParent
{
	#region Fields
	
	public float RotationSpeed = 60;
	
	#endregion
	
	#region Methods
	
	private void Start()
	{
		// Children register this object as their parent, so their hits arrive through
		// OnChildTrigger.
		foreach (PrimitiveTrigger t in GetComponentsInChildren<PrimitiveTrigger>()) 
		{
			t.SetParent(this);	
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		collide(other);	
	}

	public void OnChildTrigger(Collider other)
	{
		OnTriggerEnter(other);
	}

	private void Update()
	{
		transform.Rotate(Vector3.forward, Time.deltaTime * RotationSpeed);
	}

	#endregion
}
