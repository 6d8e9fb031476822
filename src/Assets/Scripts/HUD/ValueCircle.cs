/*
 * Builds a ring of segments around the object's position and draws it with GL in circleColor.
 * Update eases that color toward a target that SetColor changes. An optional GUIText on the same
 * object shows an integer through SetValue. The alignment swaps sine and cosine, so the ring
 * starts at the top or at the right. Each vertical offset is multiplied by the screen aspect, so
 * the ring stays round when drawn in coordinates spanning 0 to 1 on both axes.
 */
using UnityEngine;

public class ValueCircle : MonoBehaviour {
  public Color circleColor;
  private Color originalColor;
  private float fillValue;
  private Vector3 lineStart, lineEnd;
  private GUIText circleLabel;
  protected Vector3[] circleWithHoleVertices;
  private float twoPI = 2.0f * Mathf.PI;
  protected int numberOfTriangles = 6;
  public float radius = 0.08f;

  private float aspect;
  public Alignment alignment;

  /// <summary>
  /// Matches the signature of Mathf.Sin and Mathf.Cos, which Start assigns.
  /// </summary>
  private delegate float circleFunction(float x);
  private circleFunction hCircleFunction;
  private circleFunction vCircleFunction;

  public enum Alignment {
    Horizontal,
    Vertical
  };

	// Use this for initialization
  void Start () {
    circleLabel = GetComponent<GUIText>();
    // The label is optional; SetValue still expects one to be present.
    if (circleLabel)
      circleLabel.fontSize = (int)(Screen.height / 26.0f);
    lineStart = transform.position;
    aspect = (float)Screen.width / Screen.height;
    if (alignment == Alignment.Vertical) {
      hCircleFunction = Mathf.Sin;
      vCircleFunction = Mathf.Cos;
    } else {
      hCircleFunction = Mathf.Cos;
      vCircleFunction = Mathf.Sin;
    }
    CreateGeometry();
    originalColor = circleColor;
  }

  public void SetValue(int newValue) {
    circleLabel.text = newValue.ToString();
  }

  protected void CreateCircleWithHole(float holeRadius, float circleRadius) {
    // Each segment takes six vertices, which describe two triangles: inner-outer-outer and
    // outer-inner-inner.
    circleWithHoleVertices = new Vector3[6 * numberOfTriangles];
    float angle = 0.0f;
    float oldAngle = 0.0f;
    int v = 0;
    // Stops half a step short of 2π, so float rounding cannot add a seventh pass that would
    // overrun the array; the six angles are 0, π/3 and so on up to 5π/3.
    while (angle < twoPI - twoPI / numberOfTriangles / 2) {
      circleWithHoleVertices[v++] = lineStart + holeRadius *   new Vector3(hCircleFunction(angle), vCircleFunction(angle) * aspect, 0.0f);
      circleWithHoleVertices[v++] = lineStart + circleRadius * new Vector3(hCircleFunction(angle), vCircleFunction(angle) * aspect, 0.0f);
      oldAngle = angle;
      angle += twoPI / numberOfTriangles;
      circleWithHoleVertices[v++] = lineStart + circleRadius * new Vector3(hCircleFunction(angle), vCircleFunction(angle) * aspect, 0.0f);
      circleWithHoleVertices[v++] = lineStart + circleRadius * new Vector3(hCircleFunction(angle), vCircleFunction(angle) * aspect, 0.0f);
      circleWithHoleVertices[v++] = lineStart + holeRadius *   new Vector3(hCircleFunction(angle), vCircleFunction(angle) * aspect, 0.0f);
      circleWithHoleVertices[v++] = lineStart + holeRadius *   new Vector3(hCircleFunction(oldAngle), vCircleFunction(oldAngle) * aspect, 0.0f);
    }
  }

  protected virtual void CreateGeometry() {
        //define the circle with a hole in it
    CreateCircleWithHole(radius - 0.005f, radius + 0.005f);
  }

  public void SetColor(Color newColor) {
    originalColor = newColor;
  }

  protected void DrawCircleWithHole() {
    for (int i = 0; i < 6 * numberOfTriangles; ++i) {
        GL.Vertex(circleWithHoleVertices[i]);
    }
  }

  public void Render() {
    GL.Color(circleColor);

    DrawCircleWithHole();
  }
	
	// Update is called once per frame
  void Update () {
    float dt = Time.deltaTime * 5.0f;
    // Closes 5*deltaTime of the remaining color gap each frame, about 8% at 60 fps.
    circleColor +=  (originalColor - circleColor) * dt;
  }
}
