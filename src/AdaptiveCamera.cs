using UnityEngine;
using DG.Tweening;

/// <summary>
/// Keeps the shot in frame. The main camera looks across the flight plane (z = 0) and frames the
/// current arrow and the target together; in special mode it follows one arrow from behind.
/// </summary>
public class AdaptiveCamera : MonoBehaviour {
	public static AdaptiveCamera instance;

	public GameObject target;
	public bool specialMode;

	public float normalFieldOfView = 45f;
	public float margin = 4f;	// room beside the framed points, for the drawn arrow too: its nock goes up to 2.75 back
	public float moveTime = 0.75f;
	public Vector3 sideView = Vector3.zero;
	public Vector3 angledView = new Vector3(10f, -30f, 0f);

	private Camera cam;
	private GameObject followed;
	private bool angled;

	void Awake () {
		instance = this;
		cam = GetComponent<Camera>();
	}

	void LateUpdate () {
		if (!specialMode || followed == null) return;
		// Behind the arrow along its flight, looking ahead of it.
		Rigidbody rb = followed.GetComponent<Rigidbody>();
		Vector3 dir = (rb != null && rb.velocity != Vector3.zero) ? rb.velocity.normalized : (target.transform.position - followed.transform.position).normalized;
		transform.position = followed.transform.position - dir * 2f + Vector3.up * 0.3f;
		transform.LookAt(followed.transform.position + dir * 10f);
	}

	public void CamFocusArrow () {
		GameObject arrow = GameController.data.shooter.currentArrow;
		Frame(arrow != null ? arrow.transform.position : GameController.data.shooter.transform.position);
	}

	public void ResizeCamera () {
		ResizeCamera(10f, 1f);
	}

	// Widens the view by amount degrees over time seconds, to take in the flight.
	public void ResizeCamera (float amount, float time) {
		cam.DOFieldOfView(normalFieldOfView + amount, time);
	}

	public void GotoSpecialMode (GameObject arrow) {
		transform.DOKill();
		followed = arrow;
		specialMode = true;
	}

	public void GoToNormalMode () {
		specialMode = false;
		followed = null;
		CamFocusArrow();
	}

	// In first person the view narrows as the draw grows.
	public void UpdateFieldOfView (float normalizedPower) {
		cam.fieldOfView = Mathf.Lerp(normalFieldOfView, normalFieldOfView / 2f, normalizedPower);
	}

	public void SwitchCameraView () {
		angled = !angled;
		CamFocusArrow();
	}

	public void ChangeCameraPosition (Vector3 bowPosition) {
		Frame(bowPosition);
	}

	// Moves the camera so that point and the target both fit in the view.
	void Frame (Vector3 point) {
		Vector3 targetPos = target.transform.position;
		Vector3 center = (point + targetPos) / 2f;
		Quaternion rotation = Quaternion.Euler(angled ? angledView : sideView);
		// half the span in the view's axes; the nearer end (by its depth h.z) must fit too
		Vector3 h = Quaternion.Inverse(rotation) * (point - targetPos) / 2f;
		float tan = Mathf.Tan(normalFieldOfView / 2f * Mathf.Deg2Rad);
		float aspect = (float)Screen.width / Screen.height;
		float distance = Mathf.Max((Mathf.Abs(h.y) + margin) / tan, (Mathf.Abs(h.x) + margin) / (tan * aspect)) + Mathf.Abs(h.z);

		transform.DOKill();
		cam.DOKill();
		transform.DOMove(center - rotation * Vector3.forward * distance, moveTime);
		transform.DORotate(rotation.eulerAngles, moveTime);
		cam.DOFieldOfView(normalFieldOfView, moveTime);
	}
}
