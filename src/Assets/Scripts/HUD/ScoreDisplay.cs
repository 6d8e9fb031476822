using UnityEngine;

public class ScoreDisplay : ValueIcon {
  public static ScoreDisplay Instance;
  private int _points;

  public int CurrentScore {
    get { 
      // 10 points per second since level load plus bonus points. For example, 12.34 s and 50
      // points give 173.
      return Mathf.RoundToInt(Time.timeSinceLevelLoad * 10.0f) + _points;
    }
  }

	// Use this for initialization
	void Start () {
    base.Start();
    _points = 0;
    Instance = this;
  }

  public void AddPoints(int points) {
      _points += points;
  }

	// Update is called once per frame
  void Update () {
    Value = CurrentScore;
  }
}
