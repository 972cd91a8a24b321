// Stand-in for UnityEngine.Physics, BoxCollider and RigidbodyConstraints, and for the engine's
// physics step (the Unity engine is not here). Plain, not a rebuilt engine: each fixed step a
// Rigidbody moves its transform by its velocity (gravity added when useGravity, slowed by drag), a
// NavMeshAgent moves its transform straight to its destination at its speed, and two enabled
// colliders of active objects, one of them a trigger, whose layers collide get OnTriggerEnter when
// they start to overlap and OnTriggerExit when they stop (a collider disabled or destroyed leaves
// without a message, as in Unity). Spheres and boxes only; a box is taken upright. Which layers
// collide is the project's setting, handed in with IgnoreLayerCollision; by default all do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyConstraints { None = 0, FreezePositionY = 4, FreezeRotation = 112, FreezeAll = 126 }

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly bool[,] ignored = new bool[32, 32];
		static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook() {
			EngineLoop.PhysicsStep += Step;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}

		// The enabled colliders of active objects that touch the sphere, on the layers of the mask.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) {
			return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && SphereTouches(position, radius, c)).ToArray();
		}

		static List<Collider> Colliders() {
			return EngineLoop.Objects.ToList().Where(go => go.activeInHierarchy)
				.SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
		}

		internal static void Step() {
			float dt = Time.fixedDeltaTime;
			List<GameObject> live = EngineLoop.Objects.ToList().Where(go => go.activeInHierarchy).ToList();
			foreach (Rigidbody body in live.SelectMany(go => go.components.OfType<Rigidbody>()).ToList()) {
				if (body.destroyed || body.isKinematic) {
					continue;
				}
				if (body.useGravity) {
					body.velocity = body.velocity + gravity * dt;
				}
				if (body.drag > 0f) {
					body.velocity = body.velocity * Mathf.Max(0f, 1f - body.drag * dt);
				}
				body.transform.position = body.transform.position + body.velocity * dt;
				if (body.angularVelocity != Vector3.zero) {
					body.transform.Rotate(body.angularVelocity * (dt * Mathf.Rad2Deg), Space.World);
				}
			}
			foreach (NavMeshAgent agent in live.SelectMany(go => go.components.OfType<NavMeshAgent>()).ToList()) {
				agent.Move(dt);
			}
			Triggers();
		}

		static void Triggers() {
			List<Collider> all = Colliders();
			var now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || ignored[a.gameObject.layer, b.gameObject.layer]) {
						continue;
					}
					if (Touch(a, b)) {
						now.Add(Tuple.Create(a, b));
					}
				}
			}
			foreach (Tuple<Collider, Collider> pair in now.Where(p => !touching.Contains(p)).ToList()) {
				Send(pair.Item1, "OnTriggerEnter", pair.Item2);
				Send(pair.Item2, "OnTriggerEnter", pair.Item1);
			}
			foreach (Tuple<Collider, Collider> pair in touching.Where(p => !now.Contains(p)).ToList()) {
				// Only a pair of colliders still enabled tells that it stopped touching.
				if (all.Contains(pair.Item1) && all.Contains(pair.Item2)) {
					Send(pair.Item1, "OnTriggerExit", pair.Item2);
					Send(pair.Item2, "OnTriggerExit", pair.Item1);
				}
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		// The message reaches every script of the collider's object, disabled ones too, as in Unity.
		static void Send(Collider to, string message, Collider other) {
			if (to.destroyed || other.destroyed || !to.gameObject.activeInHierarchy) {
				return;
			}
			foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList()) {
				if (!b.destroyed) {
					EngineLoop.Message(b, message, other);
				}
			}
		}

		static bool Touch(Collider a, Collider b) {
			var sa = a as SphereCollider;
			var sb = b as SphereCollider;
			if (sa != null) {
				return SphereTouches(a.transform.position, Radius(sa), b);
			}
			if (sb != null) {
				return SphereTouches(b.transform.position, Radius(sb), a);
			}
			var ba = a as BoxCollider;
			var bb = b as BoxCollider;
			if (ba == null || bb == null) {
				return false;
			}
			Vector3 ea = Half(ba), eb = Half(bb);
			Vector3 d = a.transform.position - b.transform.position;
			return Mathf.Abs(d.x) <= ea.x + eb.x && Mathf.Abs(d.y) <= ea.y + eb.y && Mathf.Abs(d.z) <= ea.z + eb.z;
		}

		static bool SphereTouches(Vector3 center, float radius, Collider c) {
			var sphere = c as SphereCollider;
			if (sphere != null) {
				return Vector3.Distance(center, c.transform.position) <= radius + Radius(sphere);
			}
			var box = c as BoxCollider;
			if (box == null) {
				return false;
			}
			Vector3 e = Half(box);
			Vector3 p = c.transform.position;
			Vector3 closest = new Vector3(Mathf.Clamp(center.x, p.x - e.x, p.x + e.x), Mathf.Clamp(center.y, p.y - e.y, p.y + e.y), Mathf.Clamp(center.z, p.z - e.z, p.z + e.z));
			return Vector3.Distance(center, closest) <= radius;
		}

		static float Radius(SphereCollider s) {
			Vector3 scale = s.transform.lossyScale;
			return s.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
		}

		static Vector3 Half(BoxCollider b) {
			Vector3 s = Vector3.Scale(b.size, b.transform.lossyScale);
			return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) / 2f;
		}
	}
}
