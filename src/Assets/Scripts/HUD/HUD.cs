/*
 * Sets up an orthographic GL pass with HUDMaterial and draws the control overlay's quads in it.
 */
using UnityEngine;

public class HUD : MonoBehaviour {
  public ValueIcon[] valueIcons;
  public ValueCircle[] valueCircles;
  private int numberOfValueIcons;
  private int numberOfValueCircles;
  public ControlOverlay controlOverlay;
  public Material HUDMaterial;

  public static HUD Instance;
	// Use this for initialization
	void Start () {
    Instance = this;
    numberOfValueIcons = valueIcons.Length;
    numberOfValueCircles = valueCircles.Length;
  }

  public void Render() {
    // Pushing and popping keeps the caller's matrices intact; LoadOrtho makes vertex coordinates
    // run from 0 to 1 across the screen.
    GL.PushMatrix();

    HUDMaterial.SetPass(0);
    GL.LoadOrtho();

    GL.Begin(GL.QUADS);
    controlOverlay.Render();
    GL.End();
    GL.PopMatrix();
  }
}
