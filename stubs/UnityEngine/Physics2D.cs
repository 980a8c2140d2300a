// Stand-in for Unity's 2D physics (Physics2D, Collider2D, CircleCollider2D, BoxCollider2D, RaycastHit2D, Rigidbody2D,
// LayerMask): ray and circle casts and circle overlaps against the scene's circle and box colliders, with real
// geometry, and dynamic bodies that fall under gravity and spin, moved from the frame loop. No contacts between bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The layers by name: Unity's built-in ones and those the game's code uses by number.</summary>
	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Bubble", 8 },         // bubbles on the board (Board.SetCell, casts with 1 << 8)
			{ "BubbleQueue", 9 },    // bubbles waiting in the queue (BubbleQueue)
			{ "BubbleInPlay", 10 },  // bubbles in flight or falling (LayerName.BubbleInPlay)
			{ "Wall", 11 },          // side walls: BubbleLauncher bounces off them
			{ "Block", 12 },         // blocks: stop a shot like bubbles do (BubbleLauncher)
			{ "LoadingScreen", 13 }, // asked for by name only (TestGame); the number is this stand-in's choice
		};

		public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out var layer) ? layer : -1;
	}

	public struct RaycastHit2D
	{
		public Vector2 centroid { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		const int IgnoreRaycastLayer = 1 << 2;
		const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => Cast(origin, 0f, direction, Mathf.Infinity, DefaultRaycastLayers);

		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			var hits = Cast(origin, radius, direction, distance, layerMask);
			int count = Math.Min(hits.Length, results.Length);
			Array.Copy(hits, results, count);
			return count;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
			Colliders(layerMask).Where(c => c.Overlaps(point, radius)).ToArray();

		/// <summary>The enabled colliders on active scene objects whose layer is in the mask.</summary>
		static IEnumerable<Collider2D> Colliders(int layerMask) =>
			UnityPlayer.Objects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c && c.enabled);

		/// <summary>
		/// Sweeps a circle (radius 0: a ray) from origin along direction up to distance and returns the colliders it meets,
		/// nearest first. A collider the start already overlaps is met at distance 0 (queriesStartInColliders); with no
		/// direction only those are met.
		/// </summary>
		static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders(layerMask))
			{
				if (!c.Sweep(origin, radius, dir, out float t, out Vector2 point, out Vector2 normal) || t > distance) continue;
				hits.Add(new RaycastHit2D
				{
					collider = c,
					centroid = origin + dir * t,
					point = point,
					normal = normal,
					distance = t,
					fraction = distance > 0 ? t / distance : 0f,
				});
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	public abstract class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }

		internal Vector2 WorldCenter => transform.TransformPoint(m_Offset);

		/// <summary>The first contact of a circle of the given radius moving from origin along the unit direction dir.</summary>
		internal abstract bool Sweep(Vector2 origin, float radius, Vector2 dir, out float t, out Vector2 point, out Vector2 normal);
		internal abstract bool Overlaps(Vector2 center, float radius);
		/// <summary>The moment of inertia of this shape for a body of the given mass.</summary>
		internal abstract float Inertia(float mass);

		/// <summary>The answer for a cast that starts overlapping the collider: met at once, facing back along the cast.</summary>
		protected static bool StartInside(Vector2 origin, Vector2 dir, out float t, out Vector2 point, out Vector2 normal)
		{
			t = 0f;
			point = origin;
			normal = dir == Vector2.zero ? Vector2.zero : -dir;
			return true;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get => m_Radius; set => m_Radius = value; }

		internal float WorldRadius
		{
			get
			{
				var s = transform.lossyScale;
				return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}

		internal override bool Sweep(Vector2 origin, float radius, Vector2 dir, out float t, out Vector2 point, out Vector2 normal)
		{
			var c = WorldCenter;
			float r = WorldRadius, reach = r + radius;
			var m = origin - c;
			float c2 = m.sqrMagnitude - reach * reach;
			if (c2 < 0) return StartInside(origin, dir, out t, out point, out normal);
			t = 0; point = normal = Vector2.zero;
			float b = Vector2.Dot(m, dir);
			if (dir == Vector2.zero || b >= 0) return false;
			float disc = b * b - c2;
			if (disc < 0) return false;
			t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
			var centroid = origin + dir * t;
			normal = reach > 0 ? (centroid - c) / reach : -dir;
			point = c + normal * r;
			return true;
		}

		internal override bool Overlaps(Vector2 center, float radius)
		{
			float reach = WorldRadius + radius;
			return (center - WorldCenter).sqrMagnitude <= reach * reach;
		}

		internal override float Inertia(float mass)
		{
			float r = WorldRadius;
			return 0.5f * mass * r * r;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;
		public Vector2 size { get => m_Size; set => m_Size = value; }

		/// <summary>The box in world space: centre, half extents along its own axes, and its turn around z (cos, sin).</summary>
		void Frame(out Vector2 center, out Vector2 half, out Vector2 axis)
		{
			var s = transform.lossyScale;
			center = WorldCenter;
			half = new Vector2(Math.Abs(m_Size.x * s.x) * 0.5f, Math.Abs(m_Size.y * s.y) * 0.5f);
			Vector2 right = transform.rotation * Vector3.right;
			axis = right == Vector2.zero ? Vector2.right : right.normalized;
		}

		static Vector2 ToLocal(Vector2 v, Vector2 axis) => new Vector2(v.x * axis.x + v.y * axis.y, -v.x * axis.y + v.y * axis.x);
		static Vector2 ToWorld(Vector2 v, Vector2 axis) => new Vector2(v.x * axis.x - v.y * axis.y, v.x * axis.y + v.y * axis.x);
		static Vector2 Closest(Vector2 p, Vector2 half) => new Vector2(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y));

		internal override bool Sweep(Vector2 origin, float radius, Vector2 dir, out float t, out Vector2 point, out Vector2 normal)
		{
			Frame(out var center, out var h, out var axis);
			var o = ToLocal(origin - center, axis);
			var d = ToLocal(dir, axis);
			bool inside = Math.Abs(o.x) <= h.x && Math.Abs(o.y) <= h.y;
			if (inside || (radius > 0 && (o - Closest(o, h)).sqrMagnitude < radius * radius))
				return StartInside(origin, dir, out t, out point, out normal);
			t = float.PositiveInfinity; point = normal = Vector2.zero;
			if (dir == Vector2.zero) return false;
			var n = Vector2.zero;
			// The sides, pushed out by the radius.
			for (int axisIndex = 0; axisIndex < 2; axisIndex++)
			{
				int other = 1 - axisIndex;
				if (d[axisIndex] == 0) continue;
				foreach (float side in new[] { -1f, 1f })
				{
					if (d[axisIndex] * side >= 0) continue; // only a side the circle moves towards
					float tt = (side * (h[axisIndex] + radius) - o[axisIndex]) / d[axisIndex];
					float across = o[other] + d[other] * tt;
					if (tt < 0 || tt >= t || Math.Abs(across) > h[other]) continue;
					t = tt;
					n = Vector2.zero;
					n[axisIndex] = side;
				}
			}
			// The rounded corners.
			if (radius > 0)
				foreach (var corner in new[] { new Vector2(h.x, h.y), new Vector2(-h.x, h.y), new Vector2(h.x, -h.y), new Vector2(-h.x, -h.y) })
				{
					var m = o - corner;
					float b = Vector2.Dot(m, d), c2 = m.sqrMagnitude - radius * radius;
					float disc = b * b - c2;
					if (b >= 0 || disc < 0) continue;
					float tt = -b - (float)Math.Sqrt(disc);
					var at = o + d * tt;
					if (tt < 0 || tt >= t || Math.Abs(at.x) < h.x || Math.Abs(at.y) < h.y) continue;
					t = tt;
					n = (at - corner) / radius;
				}
			if (float.IsPositiveInfinity(t)) return false;
			var centroid = o + d * t;
			normal = ToWorld(n, axis);
			point = center + ToWorld(centroid - n * radius, axis);
			return true;
		}

		internal override bool Overlaps(Vector2 point, float radius)
		{
			Frame(out var center, out var h, out var axis);
			var p = ToLocal(point - center, axis);
			return (p - Closest(p, h)).sqrMagnitude <= radius * radius;
		}

		internal override float Inertia(float mass)
		{
			Frame(out _, out var h, out _);
			return mass * (4 * h.x * h.x + 4 * h.y * h.y) / 12f;
		}
	}

	/// <summary>
	/// A body of mass 1: a dynamic one falls under Physics2D.gravity times gravityScale, takes forces and torques, and moves
	/// and turns its Transform each physics step; a kinematic one is not moved by them.
	/// </summary>
	public class Rigidbody2D : Component
	{
		const float Mass = 1f;
		const float AngularDrag = 0.05f;

		[SerializeField] bool m_IsKinematic;
		[SerializeField] float m_GravityScale = 1f;
		Vector2 velocity, force;
		float angularVelocity, torque; // degrees per second; newton-metres

		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }

		public Rigidbody2D() => Physics2DDriver.Add(this);

		public void AddForce(Vector2 force)
		{
			this.force += force;
			Physics2DDriver.Ensure();
		}

		public void AddTorque(float torque)
		{
			this.torque += torque;
			Physics2DDriver.Ensure();
		}

		/// <summary>One step of Box2D's integration: velocities from gravity and forces, damping, then the pose.</summary>
		internal void Step(float dt)
		{
			if (!m_IsKinematic)
			{
				velocity += (Physics2D.gravity * m_GravityScale + force / Mass) * dt;
				var shape = GetComponents<Collider2D>().FirstOrDefault(c => c && c.enabled);
				float inertia = shape != null ? shape.Inertia(Mass) : 0f;
				if (inertia > 0) angularVelocity += torque / inertia * dt * Mathf.Rad2Deg;
				angularVelocity *= 1f / (1f + dt * AngularDrag);
			}
			force = Vector2.zero;
			torque = 0f;
			var t = transform;
			if (velocity != Vector2.zero)
			{
				var p = t.position;
				t.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
			}
			if (angularVelocity != 0) t.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * t.rotation;
		}
	}

	/// <summary>
	/// The hidden object that runs the physics steps from the frame loop (FixedUpdate), created when a body is made and
	/// again after it has been destroyed (UnityPlayer.Reset, a test's clean-up). Steps of Time.fixedDeltaTime follow game time.
	/// </summary>
	internal sealed class Physics2DDriver : MonoBehaviour
	{
		static Physics2DDriver instance;
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		float pending;

		internal static void Add(Rigidbody2D body)
		{
			bodies.Add(body);
			Ensure();
		}

		internal static void Ensure()
		{
			if (instance) return;
			var go = new GameObject("Physics2D (stand-in)", false);
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Physics2DDriver>();
		}

		void FixedUpdate()
		{
			float step = Time.fixedDeltaTime;
			if (step <= 0) return;
			pending += Time.deltaTime;
			while (pending >= step - 1e-5f)
			{
				pending -= step;
				bodies.RemoveAll(b => b.destroyed);
				foreach (var body in bodies.ToArray())
					if (body && body.gameObject.activeInHierarchy) UnityPlayer.Guard(() => body.Step(step));
			}
		}
	}
}
