/*
 * Start area object that adds nothing to the InGameObject base.
 */
using UnityEngine;

public class StartZone : InGameObject
{	
}
