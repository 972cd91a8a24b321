// Stand-in for UnityEngine.Input (no keyboard, mouse or touch screen here): a key or mouse button is
// down or up, the wheel scrolled or fingers on the screen, during the frame after a host or test
// presses, releases, scrolls or touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, RightControl = 305 }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		static readonly HashSet<int> mouseDown = new HashSet<int>();
		static float scroll;
		static Touch[] touches = new Touch[0];
		static int frame = -1;

		public static void Press(KeyCode key) {
			Next();
			pressed.Add(key);
		}

		public static void PressMouse(int button) {
			Next();
			mouseDown.Add(button);
		}

		public static void Scroll(float notches) {
			Next();
			scroll = notches;
		}

		// Fingers on the screen, each where it is and how far it moved since the frame before.
		public static void Touch(params Touch[] fingers) {
			Next();
			touches = fingers;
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
				scroll = 0f;
				touches = new Touch[0];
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

		public static Vector2 mouseScrollDelta {
			get { return new Vector2(0f, frame == Time.frameCount ? scroll : 0f); }
		}

		public static int touchCount {
			get { return frame == Time.frameCount ? touches.Length : 0; }
		}

		public static Touch GetTouch(int index) {
			return touches[index];
		}
	}
}
