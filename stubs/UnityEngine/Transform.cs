// Stand-in for UnityEngine.Transform and RectTransform (the Unity engine is not here): the
// hierarchy (parent, children, sibling order, Find) and the local and world position, rotation and
// scale. Reparenting updates activeInHierarchy with OnEnable/OnDisable.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform() {
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root {
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return new List<Transform>(children).GetEnumerator();
		}

		public void SetParent(Transform newParent) {
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			if (parentTransform != null) {
				Detach();
			}
			if (newParent != null) {
				AttachTo(newParent);
			}
			// Only world position and rotation are restored here. Unity's SetParent with
			// worldPositionStays also adjusts localScale to keep the world scale, which this stub
			// does not do.
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
			}
			gameObject.RefreshActive();
		}

		internal void AttachTo(Transform newParent) {
			parentTransform = newParent;
			newParent.children.Add(this);
		}

		internal void Detach() {
			parentTransform.children.Remove(this);
			parentTransform = null;
		}

		// The child of that name, or the descendant at that path ("a/b").
		public Transform Find(string name) {
			Transform current = this;
			foreach (string part in name.Split('/')) {
				current = current.children.Find(c => c.name == part);
				if (current == null) {
					return null;
				}
			}
			return current;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		public bool IsChildOf(Transform other) {
			for (Transform t = this; t != null; t = t.parentTransform) {
				if (t == other) {
					return true;
				}
			}
			return false;
		}

		public int GetSiblingIndex() {
			// A transform with no parent gives 0 here, whereas Unity gives its index among the
			// scene's root objects.
			return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
		}

		public void SetSiblingIndex(int index) {
			if (parentTransform != null) {
				List<Transform> siblings = parentTransform.children;
				siblings.Remove(this);
				siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
			}
		}

		public void SetAsFirstSibling() {
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling() {
			SetSiblingIndex(int.MaxValue);
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero) {
				rotation = Quaternion.LookRotation(direction);
			}
		}

		public void LookAt(Transform target) {
			LookAt(target.position);
		}

		// Turns about the axis through point, by angle degrees: position and rotation.
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
			Quaternion turn = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) {
				localRotation = localRotation * turn;
			} else {
				rotation = turn * rotation;
			}
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) {
			position = position + (relativeTo == Space.Self ? rotation * translation : translation);
		}

		public Vector3 TransformPoint(Vector3 point) {
			return position + rotation * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 scale = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			return new Vector3(scale.x == 0f ? 0f : local.x / scale.x, scale.y == 0f ? 0f : local.y / scale.y, scale.z == 0f ? 0f : local.z / scale.z);
		}
	}

	/// <summary>
	/// These fields only hold values in this stub. Unlike Unity, no rect or layout is computed from
	/// the anchors, pivot or size.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition;
	}
}
