// Stand-in for UnityEngine.NavMeshAgent: there is no navigation mesh, so a destination is stored and the agent does not move.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		public Vector3 destination { get; set; }
		public float baseOffset { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;

		public bool SetDestination(Vector3 target) { destination = target; return true; }
		public void Stop() { }
		public void Resume() { }
	}
}
