/*
 * An arrow projectile that, once thrown, keeps its nose along its velocity and reports one throw
 * and then either a scored hit or a failure through static events. After either outcome, Update
 * counts down arrowLifeTime, and then the arrow resets its flags and deactivates itself for reuse.
 * Trigger contacts decide the outcome: the tag picks an impact sound, layer 8 colliders give a
 * score, and poles and dead zones fail the arrow.
 */
using System;
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public static event Arrow.ThrowAction OnThrow;
	public static event Arrow.HitAction OnHit;
	public static event Arrow.FailAction OnFail;

	private void Awake()
	{
		this.target = GameObject.Find("target");
		this.audioSource = base.GetComponent<AudioSource>();
		this.thisRigidbody = base.GetComponent<Rigidbody>();
		// Caches the base color so ResetArrow can restore it with alpha set back to 1.
		this.col = this.standardMaterial.color;
	}

	private void Update()
	{
		if (this.failed || this.hitted) {
			this.FadeOut();
			return;
		}
		// A thrown arrow whose rigidbody falls asleep without a hit or fail is counted as a miss.
		if (this.thisRigidbody.IsSleeping() && this.thrown) {
			this.SetFailed();
		}
	}

	private void FixedUpdate()
	{
		if (this.thisRigidbody.velocity != Vector3.zero && !this.thisRigidbody.isKinematic) {
			Quaternion rotation = this.thisRigidbody.rotation;
			// Pitch and yaw come from the flight direction, while the current roll is kept.
			rotation.eulerAngles = new Vector3(Quaternion.LookRotation(this.thisRigidbody.velocity).eulerAngles.x, Quaternion.LookRotation(this.thisRigidbody.velocity).eulerAngles.y, rotation.eulerAngles.z);
			this.thisRigidbody.rotation = rotation;
		}
	}

	private void OnEnable()
	{
		// Measured on each enable and later passed along with a hit.
		this.distance = (base.transform.position - this.target.transform.position).magnitude;
	}

	private void FadeOut()
	{
		this.delayTimer += Time.deltaTime;
		if (this.delayTimer > this.arrowLifeTime) {
			this.ResetArrow();
			base.gameObject.SetActive(false);
		}
	}

	public void ResetArrow()
	{
		// Clearing hitted and failed stops Update from running the countdown.
		this.thrown = (this.failed = (this.hitted = (this.special = false)));
		this.delayTimer = 0f;
		this.col.a = 1f;
		base.GetComponent<Renderer>().material = this.standardMaterial;
		base.GetComponent<Renderer>().material.color = this.col;
	}

	public void SetThrown(Vector3 startSpeed)
	{
		this.startSpeed = startSpeed;
		this.thrown = true;
		if (Arrow.OnThrow != null) {
			Arrow.OnThrow(this.special);
		}
	}

	public void SetHited(int targetScore)
	{
		// The first outcome wins, so a hit after a fail, or a fail after a hit, is ignored.
		if (this.hitted) {
			return;
		}
		if (this.failed) {
			return;
		}
		this.hitted = true;
		if (Arrow.OnHit != null) {
			Arrow.OnHit(targetScore, this.distance, this.special);
		}
	}

	public void SetFailed()
	{
		if (this.failed) {
			return;
		}
		if (this.hitted) {
			return;
		}
		this.failed = true;
		if (Arrow.OnFail != null) {
			Arrow.OnFail();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!this.hitted) {
			switch (other.gameObject.tag) {
			case "target":
				this.PlayRandomClip(SoundController.data.ArrowHitTarget);
				break;
			case "ground":
				this.PlayRandomClip(SoundController.data.arrowHitGround);
				break;
			case "tree":
				this.PlayRandomClip(SoundController.data.arrowHitTree);
				break;
			case "pole":
				this.PlayRandomClip(SoundController.data.arrowHitPole);
				break;
			}
		}
		// The score is parsed from the collider's name, so an object named "10" scores 10. The
		// arrow is then parented two levels up.
		if (other.gameObject.layer == 8 && !this.hitted) {
			this.SetHited(int.Parse(other.gameObject.name));
			base.transform.parent = other.transform.parent.transform.parent;
		}
		if (other.gameObject.tag == "pole") {
			base.transform.parent = other.transform.parent;
			this.SetFailed();
		}
		if (other.gameObject.tag == "deadZone") {
			this.SetFailed();
			// Returning here skips freezing, so the body stays dynamic.
			return;
		}
		// A kinematic body is no longer moved by physics, and FixedUpdate skips its rotation.
		this.thisRigidbody.isKinematic = true;
	}

	public void PlayRandomClip(AudioClip[] clips)
	{
		this.PlayRandomClip(clips[UnityEngine.Random.Range(0, clips.Length)]);
	}

	public void PlayRandomClip(AudioClip clip)
	{
		// Speed is clamped to 20..45. For example, 30 gives a pitch of 1 + 30/146 ≈ 1.21 and a
		// volume scale of 30/8 = 3.75.
		float speed = Mathf.Clamp(this.thisRigidbody.velocity.magnitude, 20f, 45f);
		this.audioSource.volume = IO.data.sound_volume;
		this.audioSource.pitch = 1f + speed / 146f;
		this.audioSource.PlayOneShot(clip, speed / 8f);
	}

	public Material standardMaterial;

	public Material fadeMaterial;

	public GameObject body;

	public float arrowLifeTime = 1f;

	public bool thrown;

	public bool failed;

	public bool hitted;

	public bool special;

	private float delayTimer;

	private Color col;

	public float distance;

	private GameObject target;

	[HideInInspector]
	public AudioSource audioSource;

	public Rigidbody thisRigidbody;

	[HideInInspector]
	public Vector3 startSpeed;

	public delegate void ThrowAction(bool special);

	public delegate void HitAction(int score, float distance, bool special);

	public delegate void FailAction();
}
