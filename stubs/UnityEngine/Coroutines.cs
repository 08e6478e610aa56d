// Stand-in of Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, CustomYieldInstruction, AsyncOperation (engine stand-in; see README)
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// waits while keepWaiting (WWW derives from it)
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}
}
