using System;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>Drags for the game scenes as the example builds them, and the live arrow.</summary>
public static class Play {
	// Arcade and Time at difficulty 1, from anywhere in the spawn box: the 10 ring; flat, into the pole; weak, onto the
	// ground; cancelled at the screen's edge (0.95 0.3 goes over the target into the dead zone)
	public const string Bullseye = "drag 0.5 0.5 0.95 0.398", Pole = "drag 0.5 0.5 0.95 0.5", Ground = "drag 0.5 0.5 0.65 0.5",
		ToEdge = "drag 0.5 0.5 0.99 0.4";

	public static Shooter Shooter => Game.Live<Shooter>();
	public static Arrow Arrow => Shooter.currentArrow.GetComponent<Arrow>();

	// reports hits on these rings (0: a miss) by the arrows on the bow, as their triggers would
	public static void Rings(params int[] rings) {
		foreach (int r in rings) if (r > 0) Arrow.SetHited(r); else Arrow.SetFailed();
		Game.Run("wait 0.05");
	}

	// the drag whose arrow, from where it waits on the bow, meets the target's face at height y (fixed steps of the physics)
	public static string AimAt(float y, float dx = 0.3f) {
		Vector3 s = Shooter.currentArrow.transform.position;
		float lo = 0.02f, hi = 0.98f;
		for (int i = 0; i < 30; i++) {
			float ey = (lo + hi) / 2;
			Vector2 f = Vector2.ClampMagnitude(new Vector2(-100 * dx, -60 * (ey - 0.5f)), 45f);
			Vector3 p = s - (Vector3)f / 20f, v = f, dir = v;
			while ((p + dir.normalized * 0.56f).x > 0.1f && p.y > -5) { dir = v; v += Physics.gravity * 0.02f; p += v * 0.02f; }
			if ((p + dir.normalized * 0.5f).y > y) lo = ey; else hi = ey;
		}
		return FormattableString.Invariant($"drag 0.5 0.5 {0.5f + dx} {(lo + hi) / 2}");
	}
}

public class ShootingTests {
	static void Hold (float x, float y) { Engine.SetMouse(new Vector2(x, y), true); Engine.Frame(1 / 60f); }

	[Fact]
	public void DrawShootStickAndMiss () {     // G4
		Game.Start("Arcade");
		Game.Run("wait 0.1", "call ControllerArcade.StartPlay", "wait 1");
		var arcade = Game.Live<ControllerArcade>();
		Shooter sh = Play.Shooter;
		GameObject a = sh.currentArrow;
		Vector3 start = a.transform.position;
		Hold(0.5f, 0.5f);
		Assert.True(a.GetComponent<AudioSource>().isPlaying);     // the draw sound (it stops at the full draw)
		Hold(0.95f, 0.398f); Hold(0.95f, 0.398f);
		Assert.Equal(45f, sh.power, 2);
		Assert.True(a.transform.position.x > start.x + 2f);     // pulled back along the draw
		Assert.Equal(a.transform.GetChild(0).GetChild(2).position, sh.bowString.GetPosition(1));
		Assert.True(sh.CrossHair.activeSelf);
		Engine.SetMouse(new Vector2(0.95f, 0.398f), false);
		Game.Run("wait 0.1");
		Hold(0.3f, 0.3f); Engine.SetMouse(new Vector2(0.3f, 0.3f), false);     // a tap while it flies
		Game.Run("wait 1.4");
		Assert.False(sh.isPressed);     // the next arrow waits for a press of its own
		Assert.Equal("TargetBlock", a.transform.parent.name);     // stuck in the target, scored by its ring
		Assert.Equal(10, Scenes.Get(arcade, "score"));

		Game.Run(Play.ToEdge, "wait 0.5");
		Assert.False(sh.isArrowShooted);
		Assert.True(sh.arrowRigidbody.isKinematic);

		Shooter.TarjectoryPointsNum = 10;     // the aim bonus's dots instead of the crosshair
		Hold(0.5f, 0.5f); Hold(0.95f, 0.3f);
		Assert.False(sh.CrossHair.activeSelf);
		Assert.True(GameObject.Find("Dots").transform.GetChild(5).GetComponent<Renderer>().enabled);
		GameObject b = sh.currentArrow;
		Engine.SetMouse(new Vector2(0.95f, 0.3f), false);
		Game.Run("wait 2");
		Assert.Equal(12 - 1, Scenes.Get(arcade, "currentArrowsCount"));     // over the target, into the dead zone
		Assert.True(b.transform.position.y < -0.5f);
		Game.Run(Play.Pole, "wait 1");
		Assert.Equal(12 - 2, Scenes.Get(arcade, "currentArrowsCount"));     // the pole, the first arrow again from the pool
		Assert.Equal("TargetBlock", a.transform.parent.name);
		Assert.Equal(Color.white, a.GetComponent<Renderer>().material.color);     // its own colour again, as the material has it
		Game.Run(Play.Ground, "wait 2");
		Assert.Equal(12 - 3, Scenes.Get(arcade, "currentArrowsCount"));     // rests on the ground
		Assert.InRange(b.transform.position.y, 0f, 0.6f);
		Assert.Equal(2, ((System.Collections.IList)Scenes.Get(sh, "Arrows")).Count);
	}

	// the least and greatest of f over the next seconds of play
	static (float lo, float hi) Sample (Func<float> f, float seconds) {
		float lo = float.MaxValue, hi = float.MinValue;
		for (int i = 0; i < seconds * 60; i++) { Engine.Frame(1 / 60f); lo = Math.Min(lo, f()); hi = Math.Max(hi, f()); }
		return (lo, hi);
	}

	[Fact]
	public void TargetMovementsAndPause () {     // G5
		Game.Start("Arcade");
		Game.Run("wait 0.1");
		Target t = Game.Live<Target>();
		Transform b = t.transform;
		t.StartArcadeMode(1);
		Assert.Equal(-10f, b.localPosition.y);
		Game.Run("wait 1");
		Assert.Equal(0f, b.localPosition.y, 3);     // risen
		// 2 bobs between 1 and -2, 3 tilts ±20°, 4 slides from z 15 to -10 and again, 5 also bobs 3 up from -1.5
		var moves = new (int id, Func<float> f, float lo, float hi)[] {
			(2, () => b.localPosition.y, -2f, 1f), (3, () => (b.localEulerAngles.x + 180f) % 360f - 180f, -20f, 20f),
			(4, () => b.localPosition.z, -10f, 15f), (5, () => b.localPosition.y, -1.5f, 1.5f) };
		foreach (var m in moves) {
			t.PauseMode();     // as the game does before the next target
			t.StartArcadeMode(m.id);
			Game.Run("wait 1.5");
			var (lo, hi) = Sample(m.f, 3.5f);
			Assert.Equal(m.lo, lo, 0.25);
			Assert.Equal(m.hi, hi, 0.25);
		}
		t.StartArcadeMode(1);     // the earlier targets' paused endless moves go with them
		Game.Run("wait 1.1");
		Assert.False(DOTween.IsTweening(b));
		t.PauseMode();
		Vector3 at = b.localPosition;
		Game.Run("wait 0.5");
		Assert.Equal(at, b.localPosition);
		t.StartTimeMode(2);     // the time mode's random path between 1 and -3.5
		var (l, h) = Sample(() => b.localPosition.y, 4f);
		Assert.True(l >= -3.5f && h <= 1f && h - l > 0.75f);
	}

	static void InView (Camera cam, Vector3 p) {
		Vector3 v = cam.WorldToViewportPoint(p);
		Assert.True(v.z > 0 && v.x > 0 && v.x < 1 && v.y > 0 && v.y < 1, p + " at " + v);
	}

	[Fact]
	public void CameraFramesWidensFollowsAndZooms () {     // G6
		Game.Start("Arcade");
		Game.Run("wait 0.1", "call ControllerArcade.StartPlay", "wait 1");
		Camera cam = Camera.main;
		AdaptiveCamera ac = Game.Live<AdaptiveCamera>();
		Vector3 target = ac.target.transform.position;
		void DrawnFully () {     // held at full draw; let go at the edge, so no shot
			Engine.SetMouse(new Vector2(0.5f, 0.5f), true); Engine.Frame(1 / 60f);
			Engine.SetMouse(new Vector2(0.99f, 0.45f), true); Engine.Frame(1 / 60f);
			InView(cam, Play.Shooter.currentArrow.transform.position);
			InView(cam, Play.Shooter.bowStringMiddle.transform.position);     // the nock
			Engine.SetMouse(new Vector2(0.99f, 0.45f), false); Engine.Frame(1 / 60f);
		}
		InView(cam, Play.Shooter.currentArrow.transform.position);
		InView(cam, target);
		DrawnFully();
		Game.Run(Play.Bullseye);
		Assert.True(Sample(() => cam.fieldOfView, 0.5f).hi > 48f);     // wider for the flight
		Game.Run("wait 1.5");
		Assert.Equal(45f, cam.fieldOfView, 2);
		InView(cam, Play.Shooter.currentArrow.transform.position);     // the next arrow

		GameObject a = Play.Shooter.currentArrow;
		ac.GotoSpecialMode(a);
		Game.Run("wait 0.1");
		Assert.True((cam.transform.position - a.transform.position).magnitude < 2.1f);
		Assert.True(cam.transform.forward.x < -0.9f);     // behind it, toward the target
		ac.GoToNormalMode();
		Game.Run("wait 1");
		InView(cam, a.transform.position);
		InView(cam, target);

		Play.Shooter.fpMode = true;     // first person: the view narrows with the draw
		Engine.SetMouse(new Vector2(0.5f, 0.5f), true); Engine.Frame(1 / 60f);
		Engine.SetMouse(new Vector2(0.95f, 0.4f), true); Engine.Frame(1 / 60f);
		Assert.Equal(22.5f, cam.fieldOfView, 2);
		Play.Shooter.fpMode = false;
		Game.Run("drag 0.95 0.4 0.99 0.4");     // let go at the edge: no shot

		Game.Run("call AdaptiveCamera.SwitchCameraView", "wait 1");
		Assert.True((cam.transform.eulerAngles - new Vector3(10f, 330f, 0f)).magnitude < 0.01f);
		InView(cam, target);
		DrawnFully();
		Game.Run("call AdaptiveCamera.ChangeCameraPosition 40,5,0", "wait 1");
		InView(cam, new Vector3(40f, 5f, 0f));
		InView(cam, target);
	}
}
