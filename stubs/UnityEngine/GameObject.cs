// Stand-in for UnityEngine.GameObject (the Unity engine is not here): components, activation with
// Awake/OnEnable/OnDisable, Find, and SendMessage/BroadcastMessage by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// GameObject keeps its components in a list that starts with its own transform. SetActive and
	/// DestroyNow both call RefreshActive, which walks down the tree and compares each object's
	/// activeInHierarchy with wasActive, so the Behaviours on the objects whose state changed get
	/// Activate or Deactivate. Prefabs marked asset are never active in the hierarchy. Find
	/// searches the registered objects, and SendMessage and BroadcastMessage reach script methods
	/// by name through EngineLoop.FindMethod.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeState = true;
		internal bool keptOnLoad;
		// A prefab: an asset outside the scene, which never runs; its copies do.
		internal bool asset;
		// What activeInHierarchy was when the life cycle last saw it.
		internal bool wasActive;
		readonly Transform ownTransform;

		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, true) {
		}

		public GameObject(string name, params Type[] components) : this(name, true) {
			foreach (Type t in components) {
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool register) {
			this.name = name;
			// Every object holds a RectTransform, so UI code finds one wherever it looks.
			ownTransform = new RectTransform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			if (register) {
				Register();
				wasActive = true;
			}
		}

		internal void Register() {
			EngineLoop.Objects.Add(this);
		}

		public GameObject gameObject {
			get { return this; }
		}

		public Transform transform {
			get { return ownTransform; }
		}

		public bool activeSelf {
			get { return activeState; }
		}

		public bool activeInHierarchy {
			get {
				if (destroyed || !activeState) {
					return false;
				}
				Transform parent = ownTransform.parent;
				return parent == null ? !asset : parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			activeState = value;
			RefreshActive();
		}

		// Runs Awake/OnEnable or OnDisable on the objects of this tree whose activeInHierarchy
		// changed since the life cycle last saw them.
		internal void RefreshActive() {
			bool now = activeInHierarchy;
			if (now != wasActive) {
				wasActive = now;
				foreach (Component c in components.ToList()) {
					var b = c as Behaviour;
					if (b == null) {
						continue;
					}
					if (now) {
						b.Activate();
					} else {
						b.Deactivate();
					}
				}
			}
			foreach (Transform child in ownTransform.children.ToList()) {
				child.gameObject.RefreshActive();
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			if (type == typeof(Transform) || type == typeof(RectTransform)) {
				return ownTransform;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			SerializerDefaults(c);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) {
				(c as Behaviour)?.Activate();
			}
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public Component GetComponent(string type) {
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) {
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) {
				return;
			}
			found.AddRange(components.OfType<T>());
			foreach (Transform child in ownTransform.children) {
				child.gameObject.CollectInChildren(found, includeInactive);
			}
		}

		/// <summary>
		/// This stub also searches parents that are inactive, unlike Unity, which by default
		/// returns components from active GameObjects only.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (Transform t = ownTransform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default(T);
		}

		// The active object of that name, or of that path ("a/b") from a root.
		public static GameObject Find(string name) {
			string[] path = name.Split('/');
			foreach (GameObject go in EngineLoop.Objects) {
				if (go.activeInHierarchy && go.name == path[path.Length - 1]) {
					if (path.Length == 1 || go.HasPath(path)) {
						return go;
					}
				}
			}
			return null;
		}

		bool HasPath(string[] path) {
			Transform t = ownTransform;
			for (int i = path.Length - 1; i >= 0; i--) {
				if (path[i].Length == 0 && i == 0) {
					return t == null;
				}
				if (t == null || t.name != path[i]) {
					return false;
				}
				t = t.parent;
			}
			return true;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Deliver(methodName, value, true) && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			SendMessage(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			for (Transform t = ownTransform; t != null; t = t.parent) {
				received |= t.gameObject.Deliver(methodName, value, true);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) {
			SendMessageUpwards(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			BroadcastMessage(methodName, null, options);
		}

		bool Broadcast(string methodName, object parameter) {
			bool received = Deliver(methodName, parameter, true);
			foreach (Transform child in ownTransform.children.ToList()) {
				received |= child.gameObject.Broadcast(methodName, parameter);
			}
			return received;
		}

		// Calls the method of that name, private ones too, on every script of this object; a
		// method with one parameter gets the value.
		internal bool Deliver(string methodName, object value, bool withValue) {
			if (!activeInHierarchy) {
				return false;
			}
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) {
				MethodInfo m = EngineLoop.FindMethod(b.GetType(), methodName);
				if (m == null) {
					continue;
				}
				received = true;
				object result = EngineLoop.Call(m, b, m.GetParameters().Length == 0 ? null : new[] { value });
				var routine = result as System.Collections.IEnumerator;
				if (routine != null) {
					b.StartCoroutine(routine);
				}
			}
			return received;
		}
	}
}
