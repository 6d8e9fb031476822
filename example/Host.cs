// The host's part of the Unity player: loads the menu scene, plays frames of 1/60 s on typed
// commands and prints what the screen shows. Program reads the commands from standard input; the
// tests play through the same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class Host
{
	class FrameInput
	{
		public readonly List<Touch> touches = new List<Touch>();
		public bool mouseDown;
		public Vector3 mousePosition;
		public readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public string typed = "";
	}

	/// <summary>
	/// Queue of input for the frames still to be played. Index 0 is the next frame that Frames
	/// plays. Commands write into it ahead of time through Slot, and Frames removes each entry from
	/// the front as it plays it.
	/// </summary>
	readonly List<FrameInput> upcoming = new List<FrameInput>();

	public Host(string dataFolder)
	{
		Engine.Reset();
		Directory.CreateDirectory(dataFolder);
		Application.persistentDataPath = dataFolder;
		Input.acceleration = Vector3.zero;
		UserPurchases.Load();
		Scenes.Register();
		Application.LoadLevel("MenuScene");
	}

	// Runs one command line and returns what it prints.
	public string Run(string line)
	{
		// Anything after '#' is dropped as a comment. Because empty entries are removed, repeated
		// spaces are harmless, and a blank or comment-only line prints nothing.
		string command = line.Split('#')[0];
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		// Exceptions thrown here turn into "bad command" instead of ending the input loop. Causes
		// include a missing word (IndexOutOfRange), a number that won't parse (Format or Overflow)
		// and an unknown enum name (Argument).
		try {
			switch (words[0]) {
				case "frames":
					Frames(int.Parse(words[1]));
					return "";
				case "tap":
					Touch(new Vector2(Number(words[1]), Number(words[2])));
					return "";
				case "swipe":
					// The touch begins at x y, moves by dy on the next frame and ends on the frame
					// after that.
					Touch(new Vector2(Number(words[1]), Number(words[2])), new Vector2(0, Number(words[3])));
					return "";
				case "press":
					return Press(Enum.Parse<ButtonType>(words[1]));
				case "key":
					// Key names are matched without regard to case. The optional third word is the
					// number of frames the key is held, defaulting to 1.
					Key(Enum.Parse<KeyCode>(words[1], true), words.Length > 2 ? int.Parse(words[2]) : 1);
					return "";
				case "tilt":
					// Only x is set, and the value stays until another tilt command.
					Input.acceleration = new Vector3(Number(words[1]), 0, 0);
					return "";
				case "type":
					// Takes the rest of the comment-stripped line after "type ", spaces included,
					// and turns \n and \b into newline and backspace. The text is appended to the
					// next frame's input. Math.Min covers a bare "type": IndexOf gives 0, so
					// 0+5=5, which the length 4 caps to 4, and Substring(4) is "".
					Slot(0).typed += command.Substring(Math.Min(command.IndexOf("type") + 5, command.Length)).Replace("\\n", "\n").Replace("\\b", "\b");
					return "";
				case "hit":
					return Hit(words[1], words[2]);
				case "screen":
					return Screen();
				default:
					return "unknown command: " + line + "\n";
			}
		}
		catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException) {
			return "bad command: " + line + "\n";
		}
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same under any machine locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	FrameInput Slot(int index)
	{
		// Pads the queue with empty frames, so commands can write to any future index.
		while (upcoming.Count <= index)
			upcoming.Add(new FrameInput());
		return upcoming[index];
	}

	void Frames(int count)
	{
		// Stops early once the game has asked to quit. Slot(0) supplies an empty input when
		// nothing is queued, so every frame is fed from some entry, and that entry is removed
		// before it is played.
		for (int i = 0; i < count && !Engine.QuitRequested; i++) {
			FrameInput input = Slot(0);
			upcoming.RemoveAt(0);
			Input.touches = input.touches.ToArray();
			Input.mouseButtonDown = input.mouseDown;
			// The position changes only on a press, so between taps Input.mousePosition keeps the
			// last tapped point.
			if (input.mouseDown)
				Input.mousePosition = input.mousePosition;
			Input.keysHeld = input.held;
			Input.keysDown = input.down;
			Input.inputString = input.typed;
			Engine.Frame();
		}
	}

	// A finger touches on the next free frame, moving by the given steps, and lifts on the frame after;
	// as on a phone under Unity, the touch counts as a mouse press too.
	void Touch(Vector2 position, params Vector2[] moves)
	{
		int first = 0;
		// The touch spans moves.Length+2 frames (begin, each move, end). It starts at the first
		// index where none of those frames already holds a touch. Example: after one tap fills
		// frames 0 and 1, a second tap finds frame 0 busy, then frame 1 busy, then frames 2 and 3
		// free, so it begins at 2.
		while (Enumerable.Range(first, moves.Length + 2).Any(i => Slot(i).touches.Count > 0))
			first++;
		Slot(first).touches.Add(new Touch { position = position, phase = TouchPhase.Began });
		// The mouse press is set only on the frame where the touch begins.
		Slot(first).mouseDown = true;
		Slot(first).mousePosition = position;
		for (int i = 0; i < moves.Length; i++) {
			position += moves[i];
			Slot(first + 1 + i).touches.Add(new Touch { position = position, deltaPosition = moves[i], phase = TouchPhase.Moved });
		}
		// The end sits at the last moved position and carries no delta.
		Slot(first + 1 + moves.Length).touches.Add(new Touch { position = position, phase = TouchPhase.Ended });
	}

	void Key(KeyCode key, int frames)
	{
		// The key is "down" only on the next frame and held for the given number of frames. A
		// count of 0 or less gives the down event with no hold.
		Slot(0).down.Add(key);
		for (int i = 0; i < frames; i++)
			Slot(i).held.Add(key);
	}

	string Hit(string a, string b)
	{
		GameObject first = GameObject.Find(a), second = GameObject.Find(b);
		if (!first || !second)
			return "no active object named " + (first ? b : a) + "\n";
		return Engine.Touch(first, second) ? "" : a + " and " + b + " did not touch: a collider is off\n";
	}

	// The shown buttons of the menu's active screen.
	static IEnumerable<AnimatedButton> ShownButtons()
	{
		// Returns nothing when no Menu instance exists.
		if (!Menu.Instance)
			return new AnimatedButton[0];
		return Menu.Instance.GetComponentsInChildren<MenuScreen>()
			.Where(s => s.Type == Menu.Instance.ActiveScreenType)
			.SelectMany(s => s.GetComponentsInChildren<AnimatedButton>())
			.Where(b => b.visible);
	}

	// Where a button stands once it has flown in.
	static Vector2 Centre(AnimatedButton button)
	{
		// A button has arrived when its position equals Destination + (0.5, 0.5, 0.5); Screen uses
		// the same test. The remaining shift is in viewport fractions, which are scaled to pixels
		// and added to the texture's current centre. Example: a button still 2 to the right on an
		// 800-pixel-wide screen is moved 1600 px left.
		Vector3 shift = button.Destination + new Vector3(0.5f, 0.5f, 0.5f) - button.transform.position;
		Vector2 centre = button.guiTexture.GetScreenRect().center;
		return new Vector2(centre.x + shift.x * UnityEngine.Screen.width, centre.y + shift.y * UnityEngine.Screen.height);
	}

	string Press(ButtonType action)
	{
		// When several shown buttons share the action, the first one in hierarchy order is used.
		AnimatedButton button = ShownButtons().FirstOrDefault(b => b.Action == action);
		if (!button)
			return "no shown button " + action + "\n";
		// Tapping where the button will stand lets a press work even while it is still flying in.
		Touch(Centre(button));
		return "";
	}

	static string Pixels(Vector2 p) => Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);

	/// <summary>
	/// Null is shown as "", and newlines are escaped so each item stays on one output line.
	/// </summary>
	static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";

	static string Decimals(float value, string format) => value.ToString(format, CultureInfo.InvariantCulture);

	// What the game draws through materials and GL rather than GUI: the racer's place round the tube,
	// what protects or speeds it, and the HUD's charges.
	static void Race(StringBuilder s)
	{
		RacerBehaviour racer = (RacerBehaviour)UnityEngine.Object.FindObjectOfType(typeof(RacerBehaviour));
		if (!racer)
			return;
		Vector2 p = racer.transform.position;
		// Atan2(x, -y) measures the angle from straight down, where the racer starts at (0, -8.5).
		// Adding 360 before % keeps the result in 0..359; a rounded -0.4° gives 360 % 360 = 0.
		// Example: (8.5, 0) gives 90°.
		s.AppendLine("racer at " + (int)Math.Round(Math.Atan2(p.x, -p.y) * Mathf.Rad2Deg + 360) % 360 + "° round the tube, "
			+ Decimals(p.magnitude, "0.0") + " m from its axis" + (racer.ShieldTimeLeft > 0 ? ", shield" : "")
			+ (racer.BoostTimeLeft > 0 ? ", boost" : "") + (Time.timeScale < 1 ? ", slow motion" : ""));
		foreach (ValueButton b in UnityEngine.Object.FindObjectsOfType(typeof(ValueButton)).Cast<ValueButton>())
			s.AppendLine("hud " + b.GetType().Name + " " + Mathf.RoundToInt(b.Value) + " s"
				+ (b.renderer.material.GetFloat("_Cooldown") > 0 ? ", cooling down" : ""));
		if (racer.leftPowerupButton.visible)
			s.AppendLine("hud power-up buttons");
	}

	static string Looks(GUITexture t)
	{
		Color c = t.color;
		// The default button texture goes unnamed; any other texture is named by the last part of
		// its path.
		string texture = t.texture && t.texture.name != "Textures/Menu/Button" ? ", texture " + Path.GetFileName(t.texture.name) : "";
		return ", colour " + Decimals(c.r, "0.00") + " " + Decimals(c.g, "0.00") + " " + Decimals(c.b, "0.00") + texture;
	}

	// What the screen shows; GUI rects count y from the top, "tap" gives the point to tap.
	string Screen()
	{
		// GUI rects count y from the top, so the tap point flips y: a centre at y 100 on a
		// 600-high screen is tapped at y 500.
		int height = UnityEngine.Screen.height;
		StringBuilder s = new StringBuilder("scene " + Application.loadedLevelName);
		if (Menu.Instance)
			s.Append(", screen " + Menu.Instance.ActiveScreenType);
		s.AppendLine();
		foreach (var e in GUI.Drawn) {
			Rect r = e.rect;
			s.AppendLine(e.kind + " " + Quote(e.text) + " at " + Mathf.RoundToInt(r.x) + "," + Mathf.RoundToInt(r.y) + " size "
				+ Mathf.RoundToInt(r.width) + "x" + Mathf.RoundToInt(r.height) + ", tap " + Pixels(new Vector2(r.center.x, height - r.center.y)));
		}
		Race(s);
		foreach (AnimatedButton b in ShownButtons()) {
			bool moving = b.transform.position != b.Destination + new Vector3(0.5f, 0.5f, 0.5f);
			s.AppendLine("button " + b.Action + " " + b.name + " " + Quote(b.Text) + ", tap " + Pixels(Centre(b)) + (moving ? " (flying in)" : "")
				+ Looks(b.guiTexture));
		}
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>()) {
			// Labels under an AnimatedButton are skipped because the button line already quotes
			// its Text. Disabled, empty or fully transparent texts are skipped as well.
			bool buttonLabel = t.transform.parent && t.transform.parent.GetComponent<AnimatedButton>();
			if (t.enabled && !string.IsNullOrEmpty(t.text) && t.color.a > 0 && !buttonLabel) {
				Vector3 p = t.transform.position;
				// GUIText positions are viewport fractions counted from the bottom, so they are
				// scaled to pixels without flipping.
				s.AppendLine("text " + Quote(t.text) + " at " + Pixels(new Vector2(p.x * UnityEngine.Screen.width, p.y * height)));
			}
		}
		return s.ToString();
	}
}
