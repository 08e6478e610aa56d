// Replacement of the DOTween tweening library (see README): the tweens, sequences and shortcuts the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// Only these eases exist here, far fewer than DOTween offers; any ease not handled in
	/// Eases.Eval falls back to linear.
	/// </summary>
	public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, InOutQuint, OutCirc, InBack, OutBack, OutElastic, OutBounce }
	public enum LoopType { Restart, Yoyo, Incremental }
	/// <summary>
	/// Only Fast exists here, while DOTween also has modes such as FastBeyond360 and the axis-add
	/// ones.
	/// </summary>
	public enum RotateMode { Fast }

	public abstract class Tween {
		internal object target;
		internal Sequence parent;
		internal float delay, elapsed;
		internal int loops = 1, lastLoop;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool relative, started, complete, killed, paused;
		internal TweenCallback onStart, onComplete;

		internal abstract float Duration { get; }
		internal float Full { get { return delay + Duration * Math.Max(loops, 1); } }
		internal abstract void Startup();
		// frac: position in loop number `loop`, 0..1
		internal abstract void Evaluate(float frac, int loop);
		internal bool TargetDead { get { return target is UnityEngine.Object o && o == null; } }

		// Moves to e seconds after creation (delay included); a sequence may move its tweens backwards.
		internal void Goto(float e) {
			elapsed = e;
			if (e < delay) {
				if (started) { complete = false; lastLoop = 0; Evaluate(0, 0); }
				return;
			}
			if (!started) {
				started = true;
				Startup();
				Call(onStart);
				if (killed) return;
			}
			float d = Duration, t = e - delay;
			int n = Math.Max(loops, 1), loop;
			float frac;
			bool done = false;
			if (d <= 0) { loop = n - 1; frac = 1; done = true; }
			else {
				loop = (int)(t / d);
				if (loops >= 0 && loop >= n) { loop = n - 1; frac = 1; done = true; }
				else frac = (t - loop * d) / d;
			}
			if (loop > lastLoop) { Evaluate(1, lastLoop); Evaluate(0, loop); }
			lastLoop = loop;
			Evaluate(frac, loop);
			if (!done) complete = false;
			else if (!complete) { complete = true; Call(onComplete); }
		}

		internal void DoKill(bool completeIt) {
			if (killed) return;
			if (completeIt && !complete && !TargetDead) {
				if (!started) { started = true; Startup(); Call(onStart); }
				Evaluate(1, loops < 0 ? lastLoop : Math.Max(loops, 1) - 1);
				complete = true;
				Call(onComplete);
			}
			MarkKilled();
		}

		internal virtual void MarkKilled() { killed = true; }

		internal bool IsYoyoBack(int loop) { return loopType == LoopType.Yoyo && loop % 2 == 1; }

		static void Call(TweenCallback c) {
			if (c == null) return;
			try { c(); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	// One value carried as a Vector3 (a float in x, a Vector2 in x and y).
	public class Tweener : Tween {
		readonly Func<Vector3> get;
		readonly Action<Vector3> set;
		readonly float duration;
		internal Vector3 start, end, change;
		Vector3 given;
		internal bool rotation, snapping;
		bool punch;
		int vibrato;
		float elasticity;

		internal Tweener(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration) {
			this.target = target; this.get = get; this.set = set; given = endValue; this.duration = duration;
			TweenManager.Add(this);
		}

		internal Tweener Punch(int vibrato, float elasticity) {
			punch = true; this.vibrato = Math.Max(vibrato, 1); this.elasticity = Mathf.Clamp01(elasticity);
			return this;
		}

		internal override float Duration { get { return duration; } }

		internal override void Startup() {
			start = get();
			end = relative || punch ? start + given : given;
			change = end - start;
			if (rotation && !relative) change = new Vector3(Wrap(change.x), Wrap(change.y), Wrap(change.z));
		}

		static float Wrap(float a) {
			a = (a + 180f) % 360f;
			return (a < 0 ? a + 360f : a) - 180f;
		}

		internal override void Evaluate(float frac, int loop) {
			if (TargetDead) return;
			float p = IsYoyoBack(loop) ? 1 - frac : frac;
			Vector3 v;
			if (punch) v = start + given * PunchCurve(p);
			else v = start + change * ((loopType == LoopType.Incremental ? loop : 0) + Eases.Eval(ease, p));
			if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
			set(v);
		}

		// Out to the full punch, then `vibrato` swings decaying to 0; the backward half-swings are scaled by elasticity.
		float PunchCurve(float p) {
			if (p <= 0 || p >= 1) return 0;
			float first = 1f / (4 * vibrato);
			float s = Mathf.Sin(p * 2 * Mathf.PI * vibrato);
			if (s < 0) s *= elasticity;
			return p <= first ? s : s * (1 - p) / (1 - first);
		}
	}

	public class Sequence : Tween {
		internal readonly List<(Tween t, float at)> kids = new List<(Tween, float)>();
		internal float lastStart, pos;

		internal Sequence() { TweenManager.Add(this); }

		internal override float Duration {
			get {
				float d = 0;
				foreach (var k in kids) d = Math.Max(d, k.at + k.t.Full);
				return d;
			}
		}

		internal override void Startup() { }

		/// <summary>
		/// A tween is accepted even when this sequence has already started, while DOTween refuses
		/// to add to a started sequence.
		/// </summary>
		internal void Add(Tween t, float at) {
			if (t == null || t.parent != null) return;
			TweenManager.Remove(t);
			t.parent = this;
			kids.Add((t, at));
			lastStart = at;
		}

		internal override void Evaluate(float frac, int loop) {
			float p = (IsYoyoBack(loop) ? 1 - frac : frac) * Duration;
			if (p >= pos) {
				foreach (var (t, at) in kids) {
					float e = Math.Min(p - at, t.Full);
					if (e < 0 || t.killed || (t.started && e == t.elapsed)) continue;
					t.Goto(e);
				}
			} else {
				for (int i = kids.Count - 1; i >= 0; i--) {
					var (t, at) = kids[i];
					float e = Math.Min(p - at, t.Full);
					if (e < 0) e = -1;
					if (!t.started || t.killed || e == t.elapsed) continue;
					t.Goto(e);
				}
			}
			pos = p;
		}

		internal override void MarkKilled() {
			base.MarkKilled();
			foreach (var k in kids) k.t.MarkKilled();
		}
	}

	static class TweenManager {
		static readonly List<Tween> tweens = new List<Tween>();
		static bool hooked;

		internal static void Add(Tween t) {
			if (!hooked) {
				hooked = true;
				Engine.TweenUpdate += Update;
				Engine.ResetHook += () => { foreach (var x in tweens) x.MarkKilled(); tweens.Clear(); };
			}
			tweens.Add(t);
		}

		internal static void Remove(Tween t) { tweens.Remove(t); }

		static void Update(float dt) {
			foreach (var t in tweens.ToArray()) {
				if (t.killed || t.paused) continue;
				if (t.TargetDead) { t.MarkKilled(); continue; }
				t.Goto(t.elapsed + dt);
			}
			// A finished tween is dropped from the list but not marked killed, whereas DOTween
			// kills it on completion by default, so here it still reports not killed after it is
			// done.
			tweens.RemoveAll(t => t.killed || t.complete);
		}

		// Top-level tweens only: a tween inside a sequence is reached through its sequence.
		internal static int Each(object target, Action<Tween> action) {
			int n = 0;
			foreach (var t in tweens.ToArray()) {
				if (t.killed || t.complete || (target != null && !Equals(t.target, target))) continue;
				action(t);
				n++;
			}
			return n;
		}
	}

	static class Eases {
		const float c1 = 1.70158f, c3 = c1 + 1;

		internal static float Eval(Ease e, float t) {
			switch (e) {
				case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
				case Ease.InOutSine: return (1 - Mathf.Cos(Mathf.PI * t)) / 2;
				case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Pow(2 - 2 * t, 2) / 2;
				case Ease.InOutQuint: return t < 0.5f ? 16 * Pow(t, 5) : 1 - Pow(2 - 2 * t, 5) / 2;
				case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
				case Ease.InBack: return c3 * t * t * t - c1 * t * t;
				case Ease.OutBack: return 1 + c3 * Pow(t - 1, 3) + c1 * Pow(t - 1, 2);
				case Ease.OutElastic:
					if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
					return Mathf.Pow(2, -10 * t) * Mathf.Sin((10 * t - 0.75f) * 2 * Mathf.PI / 3) + 1;
				case Ease.OutBounce:
					const float n = 7.5625f, d = 2.75f;
					if (t < 1 / d) return n * t * t;
					if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
					if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
					t -= 2.625f / d; return n * t * t + 0.984375f;
				default: return t;
			}
		}

		static float Pow(float x, int p) { float r = 1; while (p-- > 0) r *= x; return r; }
	}

	public static class DOTween {
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			return new Tweener(null, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) {
			return new Tweener(null, () => { Vector2 v = getter(); return new Vector3(v.x, v.y, 0); },
				v => setter(new Vector2(v.x, v.y)), new Vector3(endValue.x, endValue.y, 0), duration);
		}

		public static Sequence Sequence() { return new Sequence(); }

		public static int Kill(object targetOrId, bool complete = false) {
			return targetOrId == null ? 0 : TweenManager.Each(targetOrId, t => t.DoKill(complete));
		}

		public static int KillAll(bool complete = false) { return TweenManager.Each(null, t => t.DoKill(complete)); }

		public static bool IsTweening(object targetOrId) {
			return targetOrId != null && TweenManager.Each(targetOrId, t => { }) > 0;
		}
	}

	// Settings and controls; extension methods so that a call on a null tween does nothing.
	public static class TweenExtensions {
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
			if (t != null) { t.loops = loops < 0 ? -1 : Math.Max(loops, 1); t.loopType = loopType; }
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { if (t != null) t.relative = true; return t; }
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
		public static T Pause<T>(this T t) where T : Tween { if (t != null) t.paused = true; return t; }
		public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
		public static bool IsPlaying(this Tween t) { return t != null && !t.killed && !t.complete && !t.paused; }

		public static Sequence Append(this Sequence s, Tween t) { if (s != null) s.Add(t, s.Duration); return s; }
		public static Sequence Join(this Sequence s, Tween t) { if (s != null) s.Add(t, s.lastStart); return s; }
	}

	public static class ShortcutExtensions {
		static Vector3 V(float x) { return new Vector3(x, 0, 0); }

		static Tweener Axis(Transform t, bool local, int axis, float to, float duration, bool snapping) {
			var tw = new Tweener(t, () => { Vector3 p = local ? t.localPosition : t.position; return V(axis == 0 ? p.x : axis == 1 ? p.y : p.z); }, v => {
				Vector3 p = local ? t.localPosition : t.position;
				if (axis == 0) p.x = v.x; else if (axis == 1) p.y = v.x; else p.z = v.x;
				if (local) t.localPosition = p; else t.position = p;
			}, V(to), duration);
			tw.snapping = snapping;
			return tw;
		}

		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
			var tw = new Tweener(t, () => t.position, v => t.position = v, endValue, duration);
			tw.snapping = snapping;
			return tw;
		}
		public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 0, endValue, duration, snapping); }
		public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, false, 1, endValue, duration, snapping); }
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 1, endValue, duration, snapping); }
		public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, true, 2, endValue, duration, snapping); }

		/// <summary>
		/// The mode argument is ignored here: a non-relative rotation always takes the shorter way
		/// per axis.
		/// </summary>
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration) { rotation = true };
		}
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return new Tweener(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration) { rotation = true };
		}

		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) {
			return new Tweener(t, () => t.localScale, v => t.localScale = v, endValue, duration);
		}
		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) {
			return new Tweener(t, () => t.localScale, v => t.localScale = v, punch, duration).Punch(vibrato, elasticity);
		}

		public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) {
			var tw = new Tweener(t, () => { Vector2 a = t.anchoredPosition; return new Vector3(a.x, a.y, 0); },
				v => t.anchoredPosition = new Vector2(v.x, v.y), new Vector3(endValue.x, endValue.y, 0), duration);
			tw.snapping = snapping;
			return tw;
		}

		public static Tweener DOFillAmount(this Image t, float endValue, float duration) {
			return new Tweener(t, () => V(t.fillAmount), v => t.fillAmount = v.x, V(endValue), duration);
		}
		public static Tweener DOFade(this Image t, float endValue, float duration) {
			return new Tweener(t, () => V(t.color.a), v => { Color c = t.color; c.a = v.x; t.color = c; }, V(endValue), duration);
		}
		public static Tweener DOFade(this AudioSource t, float endValue, float duration) {
			return new Tweener(t, () => V(t.volume), v => t.volume = v.x, V(endValue), duration);
		}
		public static Tweener DOFieldOfView(this Camera t, float endValue, float duration) {
			return new Tweener(t, () => V(t.fieldOfView), v => t.fieldOfView = v.x, V(endValue), duration);
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOPause(this Component target) { return TweenManager.Each(target, t => t.paused = true); }
	}
}
