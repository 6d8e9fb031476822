using UnityEngine;


// Moves the MenuBackground texture

public class MenuBackground : MonoBehaviour {
	private float backgroundProgress = 0f;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Fake fixed timestep stuff, since the menu has no time scale
		backgroundProgress += (Time.deltaTime * 0.25f);
		
		// Reset the cycle.
		if(backgroundProgress > 1.5f)
		{
			// At 0.25 per second the value reaches 1.5 after 6 s and then restarts at 0.
			backgroundProgress = 0f;
		}
		
		(transform.renderer).material.SetFloat("_EffectTime", backgroundProgress);
	}
}
