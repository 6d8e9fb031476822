// Stand-in for the Unity engine (UnityEngine), written for this project: immediate-mode GUI without
// drawing (each element of a frame is recorded, so that the host can print what the screen shows),
// GUIText and GUITexture placed as Unity places them, textures, and a GL that ignores what it is given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Font : Object { }

	public enum TextAnchor { MiddleCenter }

	public enum TextAlignment { Center }

	public enum ScaleMode { StretchToFill }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public Font font;
		public TextAnchor alignment;
		public Vector2 contentOffset;
		public RectOffset padding = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUIText : Behaviour
	{
		public string text;
		public int fontSize;
		public Font font;
		public Color color = Color.white;
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		// Unity's rule: the position is a point of the viewport, localScale a share of the screen,
		// and pixelInset is added in pixels.
		public Rect GetScreenRect()
		{
			Vector3 position = transform.position, scale = transform.localScale;
			return new Rect(
				(position.x - scale.x / 2) * Screen.width + pixelInset.x,
				(position.y - scale.y / 2) * Screen.height + pixelInset.y,
				scale.x * Screen.width + pixelInset.width,
				scale.y * Screen.height + pixelInset.height);
		}

		public bool HitTest(Vector3 screenPosition) => GetScreenRect().Contains(screenPosition);
	}

	public static class GUI
	{
		static Vector2 scrollOffset;
		static Rect? scrollView;

		// What OnGUI drew in the last frame, in GUI coordinates (y counted from the top).
		public static readonly List<(string kind, string text, Rect rect)> Drawn = new List<(string, string, Rect)>();

		public static bool changed { get; set; }

		static Rect? Record(string kind, string text, Rect rect)
		{
			Rect shown = new Rect(rect.x + scrollOffset.x, rect.y + scrollOffset.y, rect.width, rect.height);
			if (scrollView is Rect view && (shown.xMax <= view.x || shown.x >= view.xMax || shown.yMax <= view.y || shown.y >= view.yMax))
				return null;
			Drawn.Add((kind, text, shown));
			return shown;
		}

		public static void Box(Rect position, string text, GUIStyle style) { Record("box", text, position); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", text, position); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", image?.name, position); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }

		// True when this frame's mouse press falls in the button.
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Rect? shown = Record("button", text, position);
			Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			return shown.HasValue && Input.GetMouseButtonDown(0) && shown.Value.Contains(mouse);
		}

		// Takes the text typed this frame (\b deletes), up to maxLength characters.
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			foreach (char c in Input.inputString) {
				text = c == '\b' ? text.Substring(0, System.Math.Max(0, text.Length - 1)) : text + c;
				changed = true;
			}
			if (text.Length > maxLength)
				text = text.Substring(0, maxLength);
			Record("field", text, position);
			return text;
		}

		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0, Mathf.Max(0, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(0, viewRect.height - position.height));
			scrollOffset = new Vector2(position.x - scrollPosition.x, position.y - scrollPosition.y);
			scrollView = position;
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			scrollOffset = Vector2.zero;
			scrollView = null;
		}
	}

	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
	}
}
