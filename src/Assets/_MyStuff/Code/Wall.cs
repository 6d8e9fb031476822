/*
 * Wall piece of the track built on InGameObject, with no trigger behaviour of its own.
 */
using UnityEngine;

public class Wall : InGameObject
{
	private void OnTriggerEnter(Collider other) 
	{
	}
}
