// Stand-in for the Unity engine (UnityEngine), written for this project: the device's input, which
// the host sets for each frame (touches, keys, mouse, accelerometer, typed text).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { A, C, D, E, H, J, M, Q, S, V, Space, Escape }

	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Touch[] touches { get; set; } = new Touch[0];
		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static string inputString { get; set; } = "";
		public static bool mouseButtonDown { get; set; }
		public static HashSet<KeyCode> keysHeld { get; set; } = new HashSet<KeyCode>();
		public static HashSet<KeyCode> keysDown { get; set; } = new HashSet<KeyCode>();

		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
	}
}
