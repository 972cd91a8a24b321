// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (the Unity engine is not here): the
// link to the GameObject, the component lookups, and enabled with OnEnable/OnDisable.
namespace UnityEngine
{
	/// <summary>
	/// Component passes its name, transform, lookups and messages through to its GameObject.
	/// Behaviour keeps its own enabled flag and sends OnEnable or OnDisable only once Awake has run
	/// and the object is active in the hierarchy, and Activate sends Awake once, ahead of the first
	/// OnEnable.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(System.Type type) {
			return gameObject.GetComponent(type);
		}

		public Component GetComponent(string type) {
			return gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>() {
			return gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) {
			return gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>() {
			return gameObject.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			gameObject.SendMessage(methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.SendMessageUpwards(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) {
			gameObject.SendMessageUpwards(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			gameObject.BroadcastMessage(methodName, options);
		}
	}

	public class Behaviour : Component
	{
		bool enabledState = true;
		internal bool awoken;

		public bool enabled {
			get { return enabledState; }
			set {
				if (value == enabledState) {
					return;
				}
				enabledState = value;
				if (gameObject.activeInHierarchy && awoken) {
					EngineLoop.Message(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled {
			get { return enabledState && !destroyed && gameObject.activeInHierarchy; }
		}

		// The object became active in the hierarchy: Awake the first time, then OnEnable.
		internal void Activate() {
			if (!awoken) {
				awoken = true;
				EngineLoop.Message(this, "Awake");
			}
			if (enabledState && !destroyed && gameObject.activeInHierarchy) {
				EngineLoop.Message(this, "OnEnable");
			}
		}

		internal virtual void Deactivate() {
			if (enabledState && awoken) {
				EngineLoop.Message(this, "OnDisable");
			}
		}
	}
}
