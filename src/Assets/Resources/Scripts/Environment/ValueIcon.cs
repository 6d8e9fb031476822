/*
 * Draws a round gauge with immediate-mode GL calls: a filled inner disc, a thin outer ring, and a
 * pie of triangular sectors whose coverage depends on Value measured against maxValue. Start
 * records the centre, the screen aspect and which axis gets sine or cosine, then builds the disc
 * and ring once. Each time Value is set, the pie's vertices are rebuilt, and Render only streams
 * the prepared arrays. Value must not be set before Start, because the pie's vertex array is
 * allocated there. Subclasses can change numberOfTriangles or override CreateGeometry and Render.
 */
using UnityEngine;

public class ValueIcon : MonoBehaviour {

    public Color innerColor;
    public Color outerColor;
    /// <summary>
    /// Number of Value updates to skip between geometry rebuilds; 0 rebuilds on every update, 2
    /// rebuilds on every third.
    /// </summary>
    public int updateSkip = 0;
    /// <summary>
    /// When true the angle is measured down from maxValue, so a Value of 0 gives a full turn
    /// instead of none.
    /// </summary>
    public bool invertFillDirection = false;
    public Alignment alignment = Alignment.Horizontal;

    public float maxValue = 30f;
    public float radius = 0.08f;
    float twoPI = 2 * Mathf.PI;
    /// <summary>
    /// Sectors per full circle; every vertex array is sized from it, with three or six vertices per
    /// sector.
    /// </summary>
    protected int numberOfTriangles = 6;
    float currentValue = 0;

    /// <summary>
    /// Maps an angle in radians to one axis of a point on the unit circle; Start assigns sine or
    /// cosine to each axis.
    /// </summary>
    delegate float circleFunction(float x);
    circleFunction hCircleFunction;
    circleFunction vCircleFunction;

    float aspect;
    protected bool maxValueReached = false;

    bool hasGUIText;
    GUIText valueLabel;

    protected Vector3[] circleWithHoleVertices;

    /// <summary>
    /// A vertex that carries an on/off flag, so the pie can drop whole sectors without resizing its
    /// array.
    /// </summary>
    protected struct OptionalVertex
    {
        Vector3 position;
        public bool Enabled;

        public void SetPosition(Vector3 newPos)
        {
            position = newPos;                                   
        }
        /// <summary>
        /// Takes x and y from the 2D point and zeroes z, whatever z held before.
        /// </summary>
        public void SetPosition(Vector2 newPos)
        {
            position.x = newPos.x;
            position.y = newPos.y;
            position.z = 0;
        }
        public Vector3 GetPosition()
        {
            return position;
        }
        /// <summary>
        /// Lets a vertex be passed straight to GL.Vertex, which takes a Vector3.
        /// </summary>
        public static implicit operator Vector3(OptionalVertex instance)
        {
            return instance.position;
        }
    }

    protected OptionalVertex[] clockVertices;

    protected Vector3[] circleVertices;

    Vector3 lineStart, lineEnd;

    public enum Alignment{
        Horizontal,
        Vertical
    }

    public float Value{
        get
        {
            return currentValue;
        }
        set
        {
            currentValue = value;
            if (invertFillDirection) {
                // Turns the value into an angle in radians: with maxValue 30, a Value of 12 gives
                // 12/30·2π ≈ 2.51, or (30−12)/30·2π ≈ 3.77 when inverted.
                fillValue = (maxValue - currentValue) / maxValue * twoPI;
            } else {
                fillValue = currentValue / maxValue * twoPI;
            }
            // Protection from zero
            fillValue += float.Epsilon;
            if (guiText != null && guiText.enabled)
            {
                this.guiText.text = Mathf.RoundToInt(currentValue).ToString();
            }
            UpdateGeometry();
            // Values at or above maxValue set the flag, and falling back below clears it again.
            if (currentValue >= maxValue) {
                maxValueReached = true;
            } else {
                maxValueReached = false;
            }
        }
    }

    float fillValue;

	// Use this for initialization
    protected void Start()
    {
        if (guiText != null)
        {
            this.guiText.fontSize = (int)(Screen.height / 26.0f);
        }
        // The centre is captured once, so moving the object later does not move vertices that are
        // already built.
        lineStart = transform.position;
        fillValue = 0;

        // Vertical offsets are multiplied by this width/height ratio, about 1.78 on a 1920×1080
        // screen. This keeps the shape round when both axes are measured as fractions of the
        // screen size.
        aspect = (float)Screen.width / Screen.height;

        // Vertical puts angle 0 at the top and runs clockwise (x = sin, y = cos); horizontal puts
        // it at the right and runs anticlockwise.
        if (alignment == Alignment.Vertical)
        {
            hCircleFunction = new circleFunction(Mathf.Sin);
            vCircleFunction = new circleFunction(Mathf.Cos);
        }
        else
        {
            hCircleFunction = new circleFunction(Mathf.Cos);
            vCircleFunction = new circleFunction(Mathf.Sin);
        }
        // Must come after the centre, aspect and axis functions are set, because every vertex
        // computed here depends on them.
        CreateGeometry();

        maxValueReached = false;
        if(valueLabel != null)
        {
            hasGUIText = true;
        }
    }

    protected virtual void CreateGeometry()
    {
        clockVertices = new OptionalVertex[3 * numberOfTriangles];
        // The disc is 0.03 smaller than radius and the ring spans 0.005 either side of it: for the
        // default radius 0.08 that is a disc of 0.05 and a ring from 0.075 to 0.085.
        CreateCircle(radius - 0.03f);
        CreateCircleWithHole(radius - 0.005f, radius + 0.005f);
    }

    int frameCount = 0;

    /// <summary>
    /// Updates the geometry.
    /// </summary>
    void UpdateGeometry()
    {

        // Counts calls from the Value setter, not rendered frames: with updateSkip 2 the counter
        // runs 1, 2, then 3 resets it to 0 and that call rebuilds.
        frameCount++;

        if (frameCount == updateSkip + 1)
        {
            frameCount = 0;
        }

        if (frameCount > 0)
        {
            return; // skip frames
        }

        float currentAngle = 0;

        int currentVertex = 0;

        // The half-sector margin makes exactly numberOfTriangles passes even when the summed angle
        // drifts from 2π through rounding; with six sectors the loop stops once the angle passes
        // about 5.76.
        while (currentAngle < (twoPI - twoPI / numberOfTriangles / 2))
        {
            // A sector that ends before the fill angle is hidden, so the pie shows the part not
            // yet reached. With fillValue ≈ 2.51 and six sectors, the sectors starting at 0 and
            // 1.05 are hidden, the one at 2.09 is cut, and the last three are drawn whole.
            if (currentAngle < fillValue - (twoPI / numberOfTriangles))
            {
                // This does not have to be rendered.
                clockVertices[currentVertex++].Enabled = false;
                // All three vertices of a sector are switched together, so DrawClock still emits
                // complete triangles.
                clockVertices[currentVertex++].Enabled = false;
                clockVertices[currentVertex++].Enabled = false;
                currentAngle += twoPI / numberOfTriangles;
                continue;
            }
            clockVertices[currentVertex].Enabled = true;
            clockVertices[currentVertex++].SetPosition(lineStart);

            // The sector holding the fill angle is cut. Its second vertex moves from the sector's
            // start point along the chord to where the fill point projects onto that chord.
            if (fillValue >= currentAngle && fillValue < currentAngle + (twoPI / numberOfTriangles))
            {
                // Draw partial triangle:
                Vector2 start = new Vector2(lineStart.x, lineStart.y);
                Vector2 center = radius * new Vector2(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect);
                Vector2 end = radius * new Vector2(hCircleFunction(currentAngle + (twoPI / numberOfTriangles)), vCircleFunction(currentAngle + (twoPI / numberOfTriangles)) * aspect);
                Vector2 fill = radius * new Vector2(hCircleFunction(fillValue), vCircleFunction(fillValue) * aspect);

                Vector2 circleLine = (end - center);
                Vector2 fillLine = (fill - center);
                // Projecting the fill offset onto the chord direction gives how far along the
                // chord the cut lies, so the new vertex sits on the straight edge rather than on
                // the arc.
                float arcLength = fillLine.magnitude * Vector2.Dot(circleLine.normalized,
                                                      fillLine.normalized);
                clockVertices[currentVertex].Enabled = true;
                // start is the centre as a Vector2, so the 2D overload is used and this vertex's z
                // becomes 0.
                clockVertices[currentVertex++].SetPosition((start + center + circleLine.normalized * arcLength));
            }
            else
            {
                clockVertices[currentVertex].Enabled = true;
                clockVertices[currentVertex++].SetPosition(lineStart + radius * 
                                      new Vector3(hCircleFunction(currentAngle),
                                                  vCircleFunction(currentAngle) * aspect,
                                                  0));
            }
            // Each drawn sector ends at the point where the next sector starts; both branches
            // share this end vertex.
            currentAngle += twoPI / numberOfTriangles;
            
            clockVertices[currentVertex].Enabled = true;
            clockVertices[currentVertex++].SetPosition(lineStart + radius * 
                                  new Vector3(hCircleFunction(currentAngle),
                                              vCircleFunction(currentAngle) * aspect,
                                              0));
        }
    }

    protected void CreateCircleWithHole(float holeRadius, float circleRadius)
    {
        // Two triangles per sector, six vertices in all, form a quad between the hole radius and
        // the outer radius.
        circleWithHoleVertices = new Vector3[6 * numberOfTriangles];
        float currentAngle = 0;
        float oldAngle = 0;

        int currentIndex = 0;

        while (currentAngle < twoPI - twoPI / numberOfTriangles / 2)
        {
            // Calculate triangles.
            // Triangle 1 
            //------------
            circleWithHoleVertices[currentIndex++] = lineStart + holeRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);
            circleWithHoleVertices[currentIndex++] = lineStart + circleRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);

            // Keeps the sector's start angle for the last inner vertex of the second triangle.
            oldAngle = currentAngle;

            currentAngle += twoPI / numberOfTriangles;
            circleWithHoleVertices[currentIndex++] = lineStart + circleRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);
            // Triangle 2
            //------------
            circleWithHoleVertices[currentIndex++] = lineStart + circleRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);
            circleWithHoleVertices[currentIndex++] = lineStart + holeRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);
            circleWithHoleVertices[currentIndex++] = lineStart + holeRadius * new Vector3(hCircleFunction(oldAngle), vCircleFunction(oldAngle) * aspect, 0);
        }
    }

    protected void CreateCircle(float circleRadius)
    {
        // Each sector is one triple: the centre, the start point and the end point.
        circleVertices = new Vector3[3 * numberOfTriangles];
        int currentIndex = 0;
        float currentAngle = 0;
        float oldAngle = 0;
        while (currentAngle < twoPI - twoPI / numberOfTriangles / 2)
        {
            circleVertices[currentIndex++] = lineStart;
            circleVertices[currentIndex++] = lineStart + circleRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);
            oldAngle = currentAngle;
            currentAngle += twoPI / numberOfTriangles;
            circleVertices[currentIndex++] = lineStart + circleRadius * new Vector3(hCircleFunction(currentAngle), vCircleFunction(currentAngle) * aspect, 0);
        }
    }

    protected void DrawCircleWithHole()
    {
        for (int i = 0; i < 6 * numberOfTriangles; i++)
        {
            GL.Vertex(circleWithHoleVertices[i]);
        }
    }

    protected void DrawCircle()
    {
        for (int i = 0; i < 3 * numberOfTriangles; i++)
        {
            GL.Vertex(circleVertices[i]);
        }
    }

    /// <summary>
    /// Skips disabled vertices, so fewer vertices are emitted as the fill angle grows, but the
    /// count stays a multiple of three.
    /// </summary>
    protected void DrawClock()
    {
        for (int i = 0; i < 3 * numberOfTriangles; i++)
        {
            if (clockVertices[i].Enabled)
            {
                GL.Vertex(clockVertices[i]);
            }
        }
    }

    /// <summary>
    /// Emits raw vertices in groups of three, so it must run between GL.Begin in triangle mode and
    /// GL.End. The disc is drawn last and covers the middle of the pie.
    /// </summary>
    public virtual void Render()
    {
        GL.Color(outerColor);
        DrawClock();
        DrawCircleWithHole();

        GL.Color(innerColor);
        DrawCircle();
    }
}
