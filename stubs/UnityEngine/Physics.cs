// Stand-in for the Unity engine (host): 2D/3D physics components; each frame 2D bodies fall and move, jointed ones hang, and 2D circles that meet are told so (no rotation, no bounce).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	[System.Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float gravityScale { get; set; } = 1f;
		public RigidbodyConstraints2D constraints { get; set; }
		/// <summary>
		/// Drag is never applied in this stub's Step; Unity's physics slows bodies by it.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.deltaTime); }
		/// <summary>
		/// Torque is ignored in this stub; Unity changes angularVelocity.
		/// </summary>
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal float worldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor { get; set; }
		public Vector2 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
	}

	public class HingeJoint2D : AnchoredJoint2D { }
	public class FixedJoint2D : AnchoredJoint2D { }
	public class DistanceJoint2D : AnchoredJoint2D { }

	public struct ContactPoint2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		/// <summary>
		/// Contacts stay empty in this stub; Unity fills in the contact points of the collision.
		/// </summary>
		public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		// rays are not cast: a ray hits nothing
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;

		static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

		/// <summary>The frame loop's physics step: each active dynamic body falls and moves (a body on an enabled joint
		/// hangs still, where its anchor meets the connected body's); then circles that began to overlap are told so.</summary>
		internal static void Step(float dt)
		{
			var live = EngineHost.LiveObjects().Where(g => g.activeInHierarchy).ToList();
			foreach (var rb in live.SelectMany(g => g.comps.OfType<Rigidbody2D>()).Where(b => !b.isKinematic).ToList())
			{
				var j = rb.GetComponents<AnchoredJoint2D>().FirstOrDefault(x => x.enabled);
				if (j != null)
				{
					rb.velocity = Vector2.zero;
					if (j.connectedBody != null) rb.transform.position = j.connectedBody.transform.TransformPoint(j.connectedAnchor) - Vector3.Scale(rb.transform.lossyScale, j.anchor);
					continue;
				}
				var v = rb.velocity + gravity * rb.gravityScale * dt;
				rb.velocity = new Vector2((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0f : v.x, (rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0f : v.y);
				rb.transform.position += (Vector3)(rb.velocity * dt);
			}
			var cs = live.SelectMany(g => g.comps.OfType<CircleCollider2D>()).Where(c => c.enabled).ToList();
			var bodied = cs.Select(c => c.GetComponentInParent<Rigidbody2D>() != null).ToList();
			var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
			for (int i = 0; i < cs.Count; i++)
				for (int k = i + 1; k < cs.Count; k++)
					if ((bodied[i] || bodied[k])
						&& Vector2.Distance(cs[i].transform.position, cs[k].transform.position) < cs[i].worldRadius + cs[k].worldRadius)
						now.Add((cs[i], cs[k]));
			var began = now.Where(p => !touching.Contains(p)).ToList();
			touching = now;
			foreach (var (a, b) in began)
				if (a.isTrigger || b.isTrigger)
				{
					a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b }, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a }, SendMessageOptions.DontRequireReceiver);
				}
		}
	}
}
