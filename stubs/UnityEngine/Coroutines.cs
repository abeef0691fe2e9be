// Stand-in for Unity's coroutine types (UnityEngine): YieldInstruction, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, Coroutine, AsyncOperation.
using System.Collections;

namespace UnityEngine {

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction {}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	// a running coroutine; the host steps it once a frame when what it waits for is ready
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object wait;
		internal double resumeAt;
		internal int steppedFrame;

		internal Coroutine () {}

		// runs the routine to its next yield
		internal void Step () {
			steppedFrame = Time.frameCount;
			bool more;
			try {
				more = routine.MoveNext();
			} catch (System.Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more) { done = true; return; }
			wait = routine.Current;
			WaitForSeconds ws = wait as WaitForSeconds;
			if (ws != null) resumeAt = Time.timeD + ws.seconds;
			IEnumerator nested = wait as IEnumerator;
			if (nested != null) wait = EngineHost.StartRoutine(owner, nested, null);
			WWW www = wait as WWW;
			if (www != null) www.WaitDone();
		}

		internal bool Ready (bool endOfFrame) {
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || steppedFrame == Time.frameCount) return false;
			if (wait is WaitForSeconds) return Time.timeD + 1e-6 >= resumeAt;
			Coroutine c = wait as Coroutine;
			if (c != null) return c.done;
			WWW www = wait as WWW;
			if (www != null) return www.isDone;
			// Any other yield, null and WaitForFixedUpdate included, resumes in the next frame's
			// pass after Update; Unity resumes WaitForFixedUpdate after the physics step instead.
			return true;
		}
	}
}
