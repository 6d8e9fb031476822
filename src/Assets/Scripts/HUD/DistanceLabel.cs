/*
 * Shows the distance travelled as a whole-metre label, with each repetition adding 300 m to the
 * current distance.
 */
using UnityEngine;

public class DistanceLabel : MonoBehaviour {
    public float distance;
  public int repetitions;

  public static DistanceLabel Instance;

  public void SetDistance(float amount) { distance = amount; }

  public void AddRepetition() { repetitions++; }

  public int GetDistance() { return (int)distance + (repetitions * 300); }

  // Use this for initialization
  void Start () {
    // Starts at -1 so the first AddRepetition brings it to 0; distance 120.7 with 2 repetitions
    // then shows 720m.
    repetitions = -1;
    distance = 0.0f;
    guiText.fontSize = (int)(Screen.height / 26.0f);
    Instance = this;
  }
	
    // Update is called once per frame
    void Update () {
        guiText.text = ((int)distance + repetitions * 300).ToString() + "m";
    }
}
