// Stand-in for Unity's coroutines (the Unity engine is not here): Coroutine and the yield
// instructions. A coroutine waits on null (next frame), WaitForSeconds (game time),
// WaitForEndOfFrame, WaitForFixedUpdate, another coroutine, a nested IEnumerator or a
// CustomYieldInstruction such as WWW.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current {
			get { return null; }
		}

		public bool MoveNext() {
			return keepWaiting;
		}

		public void Reset() {
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		Phase phase;
		float resumeAt;
		Coroutine waitingFor;
		CustomYieldInstruction custom;
		int startedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		// Runs until the next yield. Called at once by StartCoroutine, then by the frame loop.
		internal void Step() {
			waitingFor = null;
			custom = null;
			phase = Phase.Update;
			resumeAt = 0f;
			startedFrame = Time.frameCount;
			while (stack.Count > 0) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (System.Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more) {
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is WaitForSeconds) {
					resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				} else if (current is WaitForEndOfFrame) {
					phase = Phase.EndOfFrame;
				} else if (current is WaitForFixedUpdate) {
					phase = Phase.Fixed;
				} else if (current is Coroutine) {
					waitingFor = (Coroutine)current;
				} else if (current is CustomYieldInstruction) {
					custom = (CustomYieldInstruction)current;
				} else if (current is IEnumerator) {
					stack.Push((IEnumerator)current);
					continue;
				}
				return;
			}
			done = true;
		}

		// Whether the coroutine resumes in this phase of this frame.
		internal bool Ready(Phase now) {
			if (phase != now) {
				return false;
			}
			if (now == Phase.Update && startedFrame == Time.frameCount) {
				return false;
			}
			if (waitingFor != null) {
				return waitingFor.done;
			}
			if (custom != null) {
				return !custom.keepWaiting;
			}
			return Time.time >= resumeAt;
		}
	}
}
