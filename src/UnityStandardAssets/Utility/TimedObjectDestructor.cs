using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class TimedObjectDestructor : MonoBehaviour
	{
		private void Awake()
		{
			Invoke("DestroyNow", m_TimeOut);
		}


		private void DestroyNow()
		{
			// Detaching first lets child objects outlive this one instead of being destroyed along
			// with it.
			if (m_DetachChildren) {
				transform.DetachChildren();
			}
			DestroyObject(gameObject);
		}


		// this automatically destroys the object it is attached to after a set amount of time
		[SerializeField] private bool m_DetachChildren;
		[SerializeField] private float m_TimeOut = 1f;
	}
}
