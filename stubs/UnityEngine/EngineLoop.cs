// Stand-in for the Unity player's frame loop (the Unity engine is not here). The host (start/) and
// the tests call Frame, Frames or Seconds. Each frame advances game time by a fixed step, so runs
// repeat: actions queued with Later (the network's and BigDB's callbacks), Start, FixedUpdate,
// Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, then Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// Game time that a frame lasts.
		public const float frameStep = 0.02f;

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Action> later = new List<Action>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		static float fixedTime;

		// Runs in the fixed step after FixedUpdate: the plain physics.
		internal static event Action PhysicsStep;
		// Runs at the very end of a frame: a level load asked during the frame.
		internal static Action endOfFrame;

		// A prefab, as the project's assets hold them: an object outside the scene, active but never
		// run, that Instantiate copies into the scene.
		public static GameObject Prefab(string name) {
			var go = new GameObject(name);
			go.asset = true;
			go.wasActive = false;
			return go;
		}

		// Runs the action at the start of the next frame, never at once.
		public static void Later(Action action) {
			lock (later) {
				later.Add(action);
			}
		}

		public static void Frames(int count) {
			for (int i = 0; i < count; i++) {
				Frame();
			}
		}

		public static void Seconds(float seconds) {
			Frames(Mathf.CeilToInt(seconds / frameStep - 0.0001f));
		}

		public static void Frame() {
			// A level asked for between frames loads before this one, as if asked in the last.
			Action pending = endOfFrame;
			endOfFrame = null;
			if (pending != null) {
				Guard(pending);
			}
			Time.Advance(frameStep);
			List<Action> actions;
			lock (later) {
				actions = later.ToList();
				later.Clear();
			}
			foreach (Action a in actions) {
				Guard(a);
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (!b.started && b.isActiveAndEnabled) {
					b.started = true;
					Message(b, "Start");
				}
			}
			while (fixedTime + Time.fixedDeltaTime <= Time.time + 0.0001f) {
				fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
				if (PhysicsStep != null) {
					Guard(PhysicsStep);
				}
				RunCoroutines(Coroutine.Phase.Fixed);
			}
			Each("Update");
			foreach (MonoBehaviour b in Behaviours()) {
				RunInvocations(b);
			}
			RunCoroutines(Coroutine.Phase.Update);
			Each("LateUpdate");
			RunCoroutines(Coroutine.Phase.EndOfFrame);
			foreach (KeyValuePair<Object, float> pair in destroyQueue.ToList()) {
				if (pair.Value <= Time.time) {
					destroyQueue.Remove(pair);
					DestroyNow(pair.Key);
				}
			}
			Action load = endOfFrame;
			endOfFrame = null;
			if (load != null) {
				Guard(load);
			}
		}

		// Destroys every object and clears the queues and the clock: a fresh start for a test.
		public static void Reset() {
			foreach (GameObject go in Objects.ToList()) {
				DestroyNow(go);
			}
			Objects.Clear();
			later.Clear();
			destroyQueue.Clear();
			endOfFrame = null;
			fixedTime = 0f;
			Time.Reset();
			Random.Reset();
			Application.Reset();
			Input.Reset();
			WebServices.Services.Clear();
			FB.Reset();
			PlayerPrefs.DeleteAll();
		}

		static List<MonoBehaviour> Behaviours() {
			return Objects.ToList().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		static void Each(string message) {
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started && b.isActiveAndEnabled) {
					Message(b, message);
				}
			}
		}

		static void RunInvocations(MonoBehaviour b) {
			foreach (MonoBehaviour.Invocation i in b.invocations.ToList()) {
				if (b.destroyed || i.at > Time.time) {
					continue;
				}
				if (i.repeatRate > 0f) {
					i.at += i.repeatRate;
				} else {
					b.invocations.Remove(i);
				}
				MethodInfo m = FindMethod(b.GetType(), i.methodName);
				if (m == null) {
					Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + i.methodName + " couldn't be called.");
				} else {
					Call(m, b, null);
				}
			}
		}

		static void RunCoroutines(Coroutine.Phase phase) {
			foreach (MonoBehaviour b in Behaviours()) {
				foreach (Coroutine c in b.coroutines.ToList()) {
					if (c.done || b.destroyed || !b.gameObject.activeInHierarchy) {
						continue;
					}
					if (c.Ready(phase)) {
						c.Step();
						if (c.done) {
							b.coroutines.Remove(c);
						}
					}
				}
			}
		}

		internal static void QueueDestroy(Object obj, float at) {
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
		}

		internal static void DestroyNow(Object obj) {
			if ((object)obj == null || obj.destroyed) {
				return;
			}
			var go = obj as GameObject;
			if (go != null) {
				if (go.transform.parent != null) {
					go.transform.Detach();
				}
				go.activeState = false;
				go.RefreshActive();
				DestroyTree(go);
				return;
			}
			var component = obj as Component;
			if (component is Transform) {
				DestroyNow(component.gameObject);
				return;
			}
			if (component != null) {
				var b = component as Behaviour;
				if (b != null && b.isActiveAndEnabled) {
					b.Deactivate();
				}
				Ended(component);
				component.gameObject.components.Remove(component);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject go) {
			foreach (Transform child in go.transform.children.ToList()) {
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.components.ToList()) {
				Ended(c);
			}
			go.destroyed = true;
			Objects.Remove(go);
		}

		static void Ended(Component c) {
			var b = c as Behaviour;
			if (b != null && b.awoken) {
				Message(b, "OnDestroy");
			}
			(c as MonoBehaviour)?.StopAllCoroutines();
			(c as MonoBehaviour)?.CancelInvoke();
			c.destroyed = true;
		}

		// Calls a life cycle message, private ones too; an IEnumerator result runs as a coroutine.
		internal static void Message(Behaviour b, string message, params object[] args) {
			var mb = b as MonoBehaviour;
			if (mb == null) {
				return;
			}
			MethodInfo m = FindMethod(b.GetType(), message);
			if (m == null) {
				return;
			}
			var routine = Call(m, b, m.GetParameters().Length == 0 ? null : args) as IEnumerator;
			if (routine != null) {
				mb.StartCoroutine(routine);
			}
		}

		// The most derived method of that name, of any access, with at most one parameter.
		internal static MethodInfo FindMethod(Type type, string name) {
			var key = Tuple.Create(type, name);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
			}
			methods[key] = found;
			return found;
		}

		// As in Unity, an exception in a script is logged and the frame goes on.
		internal static object Call(MethodInfo m, object target, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static void Guard(Action a) {
			try {
				a();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}
}
