// Stand-in for UnityEngine.MonoBehaviour (the Unity engine is not here): coroutines, and Invoke,
// InvokeRepeating, CancelInvoke, IsInvoking by method name. The life cycle messages (Awake,
// OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy) are called by EngineLoop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Invocation> invocations = new List<Invocation>();
		internal bool started;

		internal sealed class Invocation
		{
			public string methodName;
			public float at;
			public float repeatRate;
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step();
			if (c.done) {
				coroutines.Remove(c);
			}
			return c;
		}

		public Coroutine StartCoroutine(string methodName, object value = null) {
			MethodInfo m = EngineLoop.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null) {
				routine.done = true;
				coroutines.Remove(routine);
			}
		}

		public void StopCoroutine(IEnumerator routine) {
			StopCoroutine(coroutines.FirstOrDefault(c => c.routine == routine));
		}

		public void StopCoroutine(string methodName) {
			foreach (Coroutine c in coroutines.Where(c => c.routine.GetType().Name.StartsWith("<" + methodName + ">")).ToList()) {
				StopCoroutine(c);
			}
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines) {
				c.done = true;
			}
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) {
			invocations.Add(new Invocation { methodName = methodName, at = Time.time + time, repeatRate = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invocations.Add(new Invocation { methodName = methodName, at = Time.time + time, repeatRate = repeatRate });
		}

		public void CancelInvoke() {
			invocations.Clear();
		}

		public void CancelInvoke(string methodName) {
			invocations.RemoveAll(i => i.methodName == methodName);
		}

		public bool IsInvoking() {
			return invocations.Count > 0;
		}

		public bool IsInvoking(string methodName) {
			return invocations.Any(i => i.methodName == methodName);
		}

		// Deactivating the object stops its coroutines, as in Unity.
		internal override void Deactivate() {
			base.Deactivate();
			StopAllCoroutines();
		}
	}
}
