// Stand-in for UnityEngine.Object (the Unity engine is not here): names, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectOfType, and Unity's null: a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return o != null;
		}

		public override bool Equals(object other) {
			return other is Object ? this == (Object)other : other == null && destroyed;
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		// Destroy takes effect at the end of the frame; a delay counts in game time.
		public static void Destroy(Object obj, float t = 0f) {
			if (obj == null) {
				return;
			}
			EngineLoop.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj) {
			if (obj != null) {
				EngineLoop.DestroyNow(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) {
				go.transform.root.gameObject.keptOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type) {
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.Objects) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (type.IsInstanceOfType(go)) {
					found.Add(go);
				}
				found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !(c is Behaviour && !((Behaviour)c).enabled)));
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			return (T)Instantiate((Object)original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			T copy = Instantiate(original);
			Transform t = copy as Transform ?? (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Instantiate<Object>(original, position, rotation);
		}

		public static Object Instantiate(Object original) {
			return Instantiate(original, null, false);
		}

		// Copies the GameObject (of a component, its GameObject) with its children and components;
		// fields that point inside the copied tree point to the copies. The copy is named
		// "name(Clone)" and awoken when active.
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) {
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			// Only a GameObject or a component can be copied here. Any other Object, such as a
			// Material, fails this cast and throws, whereas Unity's Instantiate copies those too.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList()) {
				if (pair.Key is Component) {
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			if (parent != null) {
				copy.transform.SetParent(parent, worldPositionStays);
			} else {
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
			}
			foreach (Object o in map.Values) {
				(o as GameObject)?.Register();
			}
			copy.RefreshActive();
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
			var copy = new GameObject(source.name, false);
			copy.activeState = source.activeSelf;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform) {
					continue;
				}
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				if (c is Behaviour) {
					((Behaviour)cc).enabled = ((Behaviour)c).enabled;
				}
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.AttachTo(t);
			}
			return copy;
		}

		static readonly Assembly standIn = typeof(Object).Assembly;

		// A script's public and [SerializeField] fields are copied, as Unity serializes them; a
		// stand-in component copies all its state. The engine's own bookkeeping, and the Transform's
		// place in the hierarchy (CloneTree sets it), are not copied.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type type = from.GetType(); type != null && type != typeof(Transform) && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = type.Assembly == standIn
						|| (f.IsPublic && !f.IsNotSerialized)
						|| f.IsDefined(typeof(SerializeField), true);
					if (serialized && !f.IsInitOnly) {
						f.SetValue(to, CopyValue(f.GetValue(from), map));
					}
				}
			}
		}

		// As Unity's serializer leaves them: a script's serialized strings, lists, arrays and
		// [Serializable] objects are never null.
		internal static void SerializerDefaults(object target) {
			for (Type type = target.GetType(); type.Assembly != standIn && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.GetValue(target) != null || f.IsInitOnly || !((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), true))) {
						continue;
					}
					Type ft = f.FieldType;
					if (ft == typeof(string)) {
						f.SetValue(target, string.Empty);
					} else if (ft.IsArray && ft.GetArrayRank() == 1) {
						f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					} else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
						f.SetValue(target, Activator.CreateInstance(ft));
					} else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(Type.EmptyTypes) != null) {
						f.SetValue(target, Activator.CreateInstance(ft));
					}
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			if (value == null || value is string || value.GetType().IsValueType && value.GetType().IsPrimitive) {
				return value;
			}
			Object uo = value as Object;
			if ((object)uo != null) {
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsArray) {
				var array = (Array)value;
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					list.Add(CopyValue(item, map));
				}
				return list;
			}
			if (type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly) {
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, map);
				return copy;
			}
			// Two kinds of value are handed over unchanged here. A struct is passed as it is, so
			// an object reference inside it still points into the original tree; Unity redirects
			// such references to the copies. A .NET library class such as Dictionary is also
			// passed as it is, so a public, non-readonly Dictionary field ends up shared by the
			// original and the copy; Unity does not serialize a Dictionary, so its copy keeps its
			// own.
			return value;
		}
	}
}
