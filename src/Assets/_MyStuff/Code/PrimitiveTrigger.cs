using UnityEngine;

// One collider of a compound obstacle: hands what touches it on to its parent.
public class PrimitiveTrigger : MonoBehaviour
{
	private ITriggerParent parent;

	public void SetParent(ITriggerParent newParent)
	{
		parent = newParent;
	}

	private void OnTriggerEnter(Collider other)
	{
		parent.OnChildTrigger(other);
	}
}
