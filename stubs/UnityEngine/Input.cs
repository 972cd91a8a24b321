// Stand-in for UnityEngine.Input (no keyboard or mouse here): a key or mouse button is down or up
// during the frame after a host or test presses or releases it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, RightControl = 305 }

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static readonly HashSet<int> mouseDown = new HashSet<int>();
		static int frame = -1;

		public static void Press(KeyCode key) {
			Next();
			pressed.Add(key);
		}

		public static void PressMouse(int button) {
			Next();
			mouseDown.Add(button);
		}

		public static void Release(KeyCode key) {
			Next();
			released.Add(key);
		}

		// What was pressed or released before a frame counts during that frame only.
		static void Next() {
			if (frame != Time.frameCount + 1) {
				pressed.Clear();
				released.Clear();
				mouseDown.Clear();
				frame = Time.frameCount + 1;
			}
		}

		internal static void Reset() {
			frame = -1;
		}

		public static bool GetKeyDown(KeyCode key) {
			return frame == Time.frameCount && pressed.Contains(key);
		}

		public static bool GetMouseButtonDown(int button) {
			return frame == Time.frameCount && mouseDown.Contains(button);
		}

		public static bool GetKeyUp(KeyCode key) {
			return frame == Time.frameCount && released.Contains(key);
		}
	}
}
