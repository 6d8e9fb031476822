/*
 * Builds a flat twelve-vertex outline, spins it about its z axis while visible and fades its alpha
 * in or out. Update converts the vertices to world space every frame. Render emits them with the
 * current color, so it must run inside a GL batch the caller opens. The C and V keys show and hide
 * it.
 */
using UnityEngine;

public class PowerUpButton : MonoBehaviour {
  public bool visible;
  public Color color;
  private Vector3[] vertices = new Vector3[12];  //6 triangles
  private Vector3[] worldVertices = new Vector3[12];
  private Vector3 rotation = new Vector3(0.0f, 0.0f, 1.0f);
  public float lineWidth = 0.2f;
  /// <summary>
  /// The speed is stored as the z component of the rotation vector applied each frame.
  /// </summary>
  public float rotationSpeed {
      get { return rotation.z; }
    set { rotation.z = value; }
  }

  //from http://forum.unity3d.com/threads/32954-is-there-a-rotate-point-function-in-unityscript-or-c
  private Vector3 RotatePointAroundOrigin(Vector3 point, Vector3 origin, float angle) {
    Vector3 ret = Vector3.zero;
    // A 2D rotation by angle radians, counterclockwise about origin; z is dropped to 0.
    ret.x = Mathf.Cos(angle) * (point.x - origin.x) - Mathf.Sin(angle) * (point.y - origin.y) + origin.x;
    ret.y = Mathf.Sin(angle) * (point.x - origin.x) + Mathf.Cos(angle) * (point.y - origin.y) + origin.y;
    return ret;
  }

  private void CreateVertices() {
    vertices[0] = new Vector3(0.0f, 0.0f, 0.0f);
    vertices[1] = new Vector3(-lineWidth, 0.0f, 0.0f);
    // Vertex 2 is vertex 1 turned -60° about the origin; the next lines widen 1 and 2 leftwards
    // and place 3 to the right, forming the first quad.
    vertices[2] = RotatePointAroundOrigin(vertices[1], vertices[0], -1.0f * 60.0f * Mathf.PI / 180.0f);
    vertices[3] = vertices[2];
    vertices[3].x += lineWidth;
    vertices[2].x -= lineWidth * 2.0f;
    vertices[1].x -= lineWidth * 2.0f;
    for (int i = 0; i < 4; ++i) {
      // The second quad is the first one turned -60° about vertex 3 and then shifted 20% along the
      // 0-to-3 edge.
      vertices[i + 4] = RotatePointAroundOrigin(vertices[i], vertices[3], -1.0f * 60.0f * Mathf.PI / 180.0f);
      vertices[i + 4] += (vertices[3] - vertices[0]) * 0.2f;
    }
    for (int i = 4; i < 8; ++i) {
      // The third quad is the second one turned -60° about vertex 5 and then shifted back 20%
      // along the 5-to-6 edge.
      vertices[i + 4] = RotatePointAroundOrigin(vertices[i], vertices[5], -1.0f * 60.0f * Mathf.PI / 180.0f);
      vertices[i + 4] -= (vertices[6] - vertices[5]) * 0.2f;
    }
    // Centering on the mean of vertices 2, 4 and 10 makes rotation about the object's origin spin
    // the shape in place.
    Vector3 com = (vertices[2] + vertices[4] + vertices[10]) / 3.0f;
    for (int i = 0; i < 12; ++i) {
      vertices[i] -= com;
    }
  }

  // Use this for initialization
  void Start() {
    CreateVertices();
    rotationSpeed = 1.0f;
    // Starts fully transparent; Update fades it in once visible.
    color.a = 0.0f;
  }

  public void Render() {
    GL.Color(color);
    for (int i = 0; i < 12; ++i)
      GL.Vertex(worldVertices[i]);
  }

  public void Show() {
    // Both Show and Hide kick the spin up to 16.
    rotationSpeed = 16.0f;
    visible = true;
  }

  public void Hide() {
    rotationSpeed = 16.0f;
    visible = false;
  }

  // Update is called once per frame
  void Update () {
    if (Input.GetKey(KeyCode.C)) {
      Show();
    }
    if (Input.GetKey(KeyCode.V)) {
      Hide();
    }

    // Alpha ramps at 1 per second, up to 0.7 while visible and down to 0 while hidden.
    color.a = visible ? Mathf.Min(0.7f, color.a + Time.deltaTime) : Mathf.Max(0.0f, color.a - Time.deltaTime);

    if (visible) {
      // Scaled by timeScale, so the spin slows in slow motion; the speed then decays but is
      // floored at 100*deltaTime, about 1.67 per frame at 60 fps.
      transform.Rotate(Time.timeScale * rotation);
      rotationSpeed = Mathf.Max(100.0f * Time.deltaTime, rotationSpeed - Time.timeScale * Time.deltaTime * 10.0f);
    }

    // Recomputed even while hidden, so Render always uses the current transform.
    for (int i = 0; i < 12; ++i)
      worldVertices[i] = transform.TransformPoint(vertices[i]);
  }
}
