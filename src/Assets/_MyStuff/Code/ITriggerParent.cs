using UnityEngine;

// An object made of several trigger colliders (PrimitiveTrigger), such as RotatingObstacle.
public interface ITriggerParent
{
	void OnChildTrigger(Collider other);
}
