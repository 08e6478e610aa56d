// Stand-in of Unity's Time: frame time scaled by timeScale, set by the host's frames (engine stand-in; see README)
namespace UnityEngine {
	public static class Time {
		internal static double t, ut, fixedAcc;
		internal static float dt, udt, scale = 1, fdt = 0.02f;
		internal static bool inFixed;

		public static float deltaTime => inFixed ? fdt : dt;
		public static float unscaledDeltaTime => udt;
		public static float time => (float)t;
		public static float unscaledTime => (float)ut;
		/// <summary>
		/// Gives the frame's unscaled time, unlike Unity, where it reads the real clock and keeps
		/// rising within a frame.
		/// </summary>
		public static float realtimeSinceStartup => (float)ut;
		public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
		public static float fixedDeltaTime { get => fdt; set => fdt = value > 0.0001f ? value : 0.0001f; }
		public static int frameCount { get; private set; }

		internal static void Advance(float unscaled) {
			frameCount++;
			udt = unscaled;
			dt = unscaled * scale;
			ut += unscaled;
			t += dt;
		}
		internal static void Reset() {
			t = ut = fixedAcc = 0;
			dt = udt = 0;
			scale = 1; fdt = 0.02f;
			inFixed = false;
			frameCount = 0;
		}
	}
}
