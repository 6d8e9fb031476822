using UnityEngine;

// The pick-up that shows the power-up buttons (RacerBehaviour.OnTriggerEnter).
public class PowerUp : InGameObject
{
}
