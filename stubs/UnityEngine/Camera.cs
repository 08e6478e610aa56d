// Stand-in of Unity's Camera: Camera.main and a perspective projection from the camera's pose (engine stand-in; see README)
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60;     // vertical, degrees

		// the first enabled camera on an active object tagged MainCamera
		public static Camera main {
			get {
				foreach (Component c in Engine.components)
					if (c is Camera cam && !cam.destroyed && cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
				return null;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }

		// x, y: 0..1 across the view; z: distance in front of the camera along its forward axis
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3(0.5f + 0.5f * v.x / (v.z * tan * aspect), 0.5f + 0.5f * v.y / (v.z * tan), v.z);
		}
	}
}
