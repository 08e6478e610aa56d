// Stand-in of Unity's EventSystem (UnityEngine.EventSystems); no pointer is ever over UI here (engine stand-in; see README)
namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public static EventSystem current {
			get {
				foreach (Component c in Engine.components)
					if (c is EventSystem e && !e.destroyed && e.isActiveAndEnabled) return e;
				return null;
			}
		}
		public GameObject currentSelectedGameObject => null;
		public bool IsPointerOverGameObject() => false;
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}
