// Stands in for the Unity engine's CharacterController and ControllerColliderHit (moves the transform; no collision solving).
namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }

		/// <summary>
		/// Always moves the full motion and reports Below and grounded; Unity stops at colliders.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			float deltaTime = Time.deltaTime;
			velocity = deltaTime > 0f ? motion / deltaTime : Vector3.zero;
			transform.position = transform.position + motion;
			isGrounded = true;
			return CollisionFlags.Below;
		}
	}

	public class ControllerColliderHit
	{
		public CharacterController controller;
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public Vector3 moveDirection;
		public float moveLength;

		public GameObject gameObject { get { return collider.gameObject; } }
	}
}
