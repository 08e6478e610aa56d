// Stand-in of Unity's Transform and RectTransform (engine stand-in; see README)
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position {
			get => parentT == null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = lr * Vector3.Scale(ls, p) + lp;
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 v = Quaternion.Inverse(lr) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p, bool worldPositionStays = true) {
			if (p == parentT) return;
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) {
				position = wp; rotation = wr;
				if (p != null) {
					Vector3 s = p.lossyScale;
					ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
				} else ls = ws;
			}
			Engine.ActiveChanged(go, was);
		}
		public void DetachChildren() {
			foreach (Transform c in children.ToArray()) c.SetParent(null, true);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d);
		}

		// takes the place of t (an object becoming a UI object)
		internal void CopyFrom(Transform t) {
			lp = t.lp; lr = t.lr; ls = t.ls;
			parentT = t.parentT;
			if (parentT != null) parentT.children[parentT.children.IndexOf(t)] = this;
			foreach (Transform c in t.children) { c.parentT = this; children.Add(c); }
			t.children.Clear();
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// With no anchors here it is just localPosition's x and y, while Unity measures it from
		/// the anchors to the pivot.
		/// </summary>
		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}
}
