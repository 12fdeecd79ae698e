// Stand-in for the Unity engine: plain 2D physics with axis-aligned shapes, no rotation, friction or bounce.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal virtual Vector2 Size => Vector2.zero;
		internal Rigidbody2D attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb) return rb; } return null; }
		}
		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

		/// <summary>World bounds: position plus offset and size times the world scale.</summary>
		internal void Bounds(out Vector2 min, out Vector2 max)
		{
			Vector3 s = transform.lossyScale;
			Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			Vector2 h = new Vector2(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)) * 0.5f;
			min = c - h;
			max = c + h;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Size => size;
	}

	/// <summary>Taken as its bounding box.</summary>
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
	}

	/// <summary>Taken as its bounding box.</summary>
	public class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Size => size;
	}

	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance;
		public Collider2D collider;
		public Transform transform => collider ? collider.transform : null;
	}

	public struct ContactPoint2D
	{
		public Vector2 point, normal;
	}

	public struct ContactFilter2D
	{
		public bool useTriggers, useLayerMask;
		public LayerMask layerMask;
		public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		public float gravityScale = 1, mass = 1;
		[NonSerialized] internal List<ContactPoint2D> contacts = new List<ContactPoint2D>();

		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
		}

		/// <summary>The body's own colliders among all the live ones.</summary>
		internal List<Collider2D> Colliders(List<Collider2D> all) => all.FindAll(c => c.attachedRigidbody == this);

		/// <summary>Sweeps the body's own colliders; the hits come nearest first.</summary>
		public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			var all = Physics2D.Colliders();
			var own = Colliders(all);
			foreach (var mine in own)
			{
				if (mine.isTrigger) continue;
				mine.Bounds(out var min, out var max);
				foreach (var other in all)
				{
					if (own.Contains(other) || other.isTrigger && !contactFilter.useTriggers) continue;
					if (contactFilter.useLayerMask && (contactFilter.layerMask & 1 << other.gameObject.layer) == 0) continue;
					if (Physics2D.Sweep(min, max, dir, distance, other, out var hit)) hits.Add(hit);
				}
			}
			return Physics2D.Fill(hits, results);
		}

		public int GetContacts(ContactPoint2D[] results)
		{
			int n = Math.Min(results.Length, contacts.Count);
			for (int i = 0; i < n; i++) results[i] = contacts[i];
			return n;
		}
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static int[] masks = new int[32];
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		const float contactGap = 0.02f;

		internal static void Reset()
		{
			gravity = new Vector2(0, -9.81f);
			for (int i = 0; i < 32; i++) masks[i] = -1;
			touching.Clear();
		}
		static Physics2D() { Reset(); }

		public static int GetLayerCollisionMask(int layer) => masks[layer];

		/// <summary>Host side; all layers collide by default.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { masks[layer1] &= ~(1 << layer2); masks[layer2] &= ~(1 << layer1); }
			else { masks[layer1] |= 1 << layer2; masks[layer2] |= 1 << layer1; }
		}

		static bool Collide(int a, int b) => (masks[a] & 1 << b) != 0;

		internal static List<Collider2D> Colliders()
		{
			var l = new List<Collider2D>();
			foreach (var go in Engine.objects)
				if (go.activeInHierarchy)
					foreach (var c in go.components) if (c is Collider2D col && col.Live) l.Add(col);
			return l;
		}

		internal static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
		{
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}

		/// <summary>Moves the box min..max along dir up to distance; true when it meets the collider from outside.</summary>
		internal static bool Sweep(Vector2 min, Vector2 max, Vector2 dir, float distance, Collider2D other, out RaycastHit2D hit)
		{
			hit = default;
			other.Bounds(out var omin, out var omax);
			Vector2 h = (max - min) * 0.5f, c = (min + max) * 0.5f;
			Vector2 lo = omin - h, hi = omax + h;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			bool xAxis = false;
			for (int axis = 0; axis < 2; axis++)
			{
				float p = axis == 0 ? c.x : c.y, d = axis == 0 ? dir.x : dir.y;
				float a = axis == 0 ? lo.x : lo.y, b = axis == 0 ? hi.x : hi.y;
				if (Math.Abs(d) < 1e-7f)
				{
					if (p <= a || p >= b) return false;
					continue;
				}
				float t1 = (a - p) / d, t2 = (b - p) / d;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tEnter) { tEnter = t1; xAxis = axis == 0; }
				if (t2 < tExit) tExit = t2;
			}
			if (tEnter < -1e-5f || tEnter > distance || tEnter >= tExit) return false;
			tEnter = Math.Max(0, tEnter);
			Vector2 normal = xAxis ? new Vector2(-Math.Sign(dir.x), 0) : new Vector2(0, -Math.Sign(dir.y));
			Vector2 at = c + dir * tEnter;
			Vector2 point = xAxis ? new Vector2(dir.x > 0 ? omin.x : omax.x, Mathf.Clamp(at.y, omin.y, omax.y))
				: new Vector2(Mathf.Clamp(at.x, omin.x, omax.x), dir.y > 0 ? omin.y : omax.y);
			hit = new RaycastHit2D { point = point, normal = normal, distance = tEnter, collider = other };
			return true;
		}

		static int Ray(Vector2 origin, Vector2 direction, float distance, int layerMask, RaycastHit2D[] results)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			foreach (var col in Colliders())
			{
				// Trigger colliders are always skipped; Unity's raycasts hit triggers unless
				// Physics2D.queriesHitTriggers is turned off, and it is on by default.
				if (col.isTrigger || (layerMask & 1 << col.gameObject.layer) == 0) continue;
				col.Bounds(out var min, out var max);
				if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y)
					hits.Add(new RaycastHit2D { point = origin, normal = -dir, distance = 0, collider = col });
				else if (Sweep(origin, origin, dir, distance, col, out var hit)) hits.Add(hit);
			}
			return Fill(hits, results);
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -1) =>
			Ray(origin, direction, distance, layerMask, results);

		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = -1) =>
			Ray(start, end - start, (end - start).magnitude, layerMask, results);

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
		{
			foreach (var col in Colliders())
			{
				// As in the raycasts, triggers are never returned here, whereas Unity includes
				// them by default through Physics2D.queriesHitTriggers.
				if (col.isTrigger || (layerMask & 1 << col.gameObject.layer) == 0) continue;
				col.Bounds(out var min, out var max);
				Vector2 near = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
				if ((near - point).sqrMagnitude <= radius * radius) return col;
			}
			return null;
		}

		/// <summary>The step after the scripts' FixedUpdate: dynamic bodies fall and move, then triggers are sent.</summary>
		internal static void Step(float dt)
		{
			var all = Colliders();
			foreach (var go in Engine.objects.ToArray())
			{
				var rb = go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
				if (rb == null) continue;
				rb.contacts.Clear();
				// A kinematic body is skipped entirely, so its velocity never moves it; in Unity a
				// kinematic Rigidbody2D ignores gravity and forces but still moves by its
				// velocity.
				if (rb.isKinematic) continue;
				rb.velocity += gravity * rb.gravityScale * dt;
				var own = rb.Colliders(all);
				var solid = all.FindAll(c => !c.isTrigger && !own.Contains(c) && Collide(go.layer, c.gameObject.layer));
				// Moves along x first, then y, each sweep stopping at the first solid face and
				// zeroing that axis's velocity; Unity solves both axes together, so results at
				// corners and diagonal contacts can differ.
				for (int axis = 0; axis < 2; axis++)
				{
					float move = (axis == 0 ? rb.velocity.x : rb.velocity.y) * dt;
					if (move == 0) continue;
					Vector2 dir = axis == 0 ? new Vector2(Math.Sign(move), 0) : new Vector2(0, Math.Sign(move));
					float dist = Math.Abs(move);
					bool blocked = false;
					foreach (var mine in own)
					{
						if (mine.isTrigger) continue;
						mine.Bounds(out var min, out var max);
						foreach (var other in solid)
							if (Sweep(min, max, dir, dist, other, out var hit) && hit.distance <= dist) { dist = hit.distance; blocked = true; }
					}
					rb.position += dir * dist;
					if (blocked) rb.velocity = axis == 0 ? new Vector2(0, rb.velocity.y) : new Vector2(rb.velocity.x, 0);
				}
				foreach (var mine in own)
				{
					if (mine.isTrigger) continue;
					mine.Bounds(out var min, out var max);
					foreach (var other in solid) Contact(rb, min, max, other);
				}
			}
			// Only trigger messages are sent after the step; OnCollisionEnter2D, OnCollisionStay2D
			// and OnCollisionExit2D never fire, although Unity sends them for touching non-trigger
			// colliders.
			Triggers(Colliders());
		}

		/// <summary>Each surface the body touches is one contact; the normal points out of the surface toward the body.</summary>
		static void Contact(Rigidbody2D rb, Vector2 min, Vector2 max, Collider2D other)
		{
			other.Bounds(out var omin, out var omax);
			bool xOverlap = min.x < omax.x && max.x > omin.x, yOverlap = min.y < omax.y && max.y > omin.y;
			Vector2 c = (min + max) * 0.5f, normal;
			if (xOverlap && Math.Abs(min.y - omax.y) <= contactGap) normal = Vector2.up;
			else if (xOverlap && Math.Abs(max.y - omin.y) <= contactGap) normal = Vector2.down;
			else if (yOverlap && Math.Abs(min.x - omax.x) <= contactGap) normal = Vector2.right;
			else if (yOverlap && Math.Abs(max.x - omin.x) <= contactGap) normal = Vector2.left;
			else return;
			Vector2 point = new Vector2(Mathf.Clamp(c.x, omin.x, omax.x), Mathf.Clamp(c.y, omin.y, omax.y));
			if (normal.y != 0) point.y = normal.y > 0 ? omax.y : omin.y;
			else point.x = normal.x > 0 ? omax.x : omin.x;
			rb.contacts.Add(new ContactPoint2D { point = point, normal = normal });
		}

		static void Triggers(List<Collider2D> all)
		{
			var now = new HashSet<(Collider2D, Collider2D)>();
			foreach (var t in all)
			{
				if (!t.isTrigger) continue;
				t.Bounds(out var tmin, out var tmax);
				foreach (var o in all)
				{
					if (o == t || o.gameObject == t.gameObject || !Collide(t.gameObject.layer, o.gameObject.layer)) continue;
					if (t.attachedRigidbody == null && o.attachedRigidbody == null) continue;
					if (o.isTrigger && now.Contains((o, t))) continue;
					o.Bounds(out var omin, out var omax);
					if (tmin.x < omax.x && tmax.x > omin.x && tmin.y < omax.y && tmax.y > omin.y) now.Add((t, o));
				}
			}
			foreach (var pair in now) Notify(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (var pair in touching) if (!now.Contains(pair)) Notify(pair, "OnTriggerExit2D");
			touching = now;
		}

		static void Notify((Collider2D, Collider2D) pair, string message)
		{
			Tell(pair.Item1, pair.Item2, message);
			Tell(pair.Item2, pair.Item1, message);
		}

		static void Tell(Collider2D to, Collider2D other, string message)
		{
			if (to.destroyed || !to.gameObject.activeInHierarchy) return;
			foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>())
				if (mb.awoken) Engine.Send(mb, message, other);
		}
	}
}
