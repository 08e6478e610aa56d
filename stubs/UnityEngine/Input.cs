// Stand-in of Unity's Input: keys and mouse as the host sets them for each frame (engine stand-in; see README)
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static Vector2 nextMouse;
		internal static bool nextHeld;
		static bool held, wasHeld;

		public static Vector3 mousePosition { get; private set; }
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>
		/// Unlike Unity's GetKey, true only in the frame the key was queued, not while held.
		/// </summary>
		public static bool GetKey(KeyCode key) => down.Contains(key);
		/// <summary>
		/// Only button 0 is tracked.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;

		internal static void NextFrame() {
			down.Clear();
			down.UnionWith(pending);
			pending.Clear();
			wasHeld = held;
			held = nextHeld;
			mousePosition = new Vector3(nextMouse.x * Screen.width, nextMouse.y * Screen.height, 0);
		}
		internal static void Reset() {
			pending.Clear(); down.Clear();
			nextMouse = Vector2.zero; mousePosition = Vector3.zero;
			nextHeld = held = wasHeld = false;
		}
	}
}
