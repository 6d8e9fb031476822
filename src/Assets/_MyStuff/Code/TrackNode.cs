/*
 * Tree of track sections. Each node caches its direct TrackNode children. ActivateRandomChild
 * enables and resets every InGameObject below the node, turns on one random child (avoiding the
 * last pick) and recurses into it, then may spin the node. DeactivateAllChildren hides the direct
 * children so only the chosen path stays active.
 */
using System;
using UnityEngine;

public class TrackNode : MonoBehaviour 
{
	#region Methods

	
	private void Start()
	{
		GetChildNodes();
	}
	
	/// <summary>
	/// Two passes, one to count and one to fill, so the array holds exactly the direct children
	/// that carry a TrackNode.
	/// </summary>
	public void GetChildNodes() {
		int childCount = 0;
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild(i).GetComponent<TrackNode>())
			{
				childCount++;
			}
		}
		childNodes = new TrackNode[childCount];
		childCount = 0;
		for (int i = 0; i < transform.childCount; i++) {
			TrackNode child = transform.GetChild(i).GetComponent<TrackNode>();
			if (child)
			{
				childNodes[childCount++] = child;
			}
		}
	}

	private void RotateRandom()
	{
		transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0f, 360f));
	}
	
	public void ActivateRandomChild()
	{
		// Passing true includes inactive objects, so hidden branches are reset too.
		InGameObject[] childs = GetComponentsInChildren<InGameObject>(true);
		foreach (InGameObject child in childs) {
			child.Enable();
			child.Reset();
		}
	
		// Leaf nodes return here and never apply RandomRotation.
		if (childNodes.Length == 0) return;
		
		int selected = UnityEngine.Random.Range(0, childNodes.Length);
		// A repeat of the last pick moves to the next index, e.g. with 3 children, last pick 2 and
		// roll 2, index 0 is chosen.
		if (selected == lastSelectedChild) {
			if (selected == childNodes.Length - 1) {
				selected = 0;
			} else {
				selected += 1;
			}
		}
		
		childNodes[selected].gameObject.SetActive(true);
		childNodes[selected].DeactivateAllChildren();
		childNodes[selected].ActivateRandomChild();
		lastSelectedChild = selected;
		
		
		if (RandomRotation) 
			RotateRandom();
	}

	public void DeactivateAllChildren()
	{
		for (int i = 0; i < childNodes.Length; i++) 
		{
			childNodes[i].gameObject.SetActive(false);
		}
	}

	public bool RandomRotation;
	
	private TrackNode[] childNodes;
	private int lastSelectedChild;
	
	#endregion
}
