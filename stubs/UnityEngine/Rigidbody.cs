// Stand-in for UnityEngine.Rigidbody: body settings are kept; nothing is simulated.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		public void AddForce(Vector3 force) { }
	}
}
