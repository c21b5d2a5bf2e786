// Stand-in for the Unity engine (host): 2D/3D physics components (keep values, simulate nothing).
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
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { }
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

	public class Collider2D : Behaviour { }

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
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
		// nothing is simulated, so a ray hits nothing
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
	}
}
