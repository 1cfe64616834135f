// Stand-in for UnityEngine.ParticleSystem: start settings and a playing flag (no particles are simulated).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool loop { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startRotation { get; set; }

		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}
}
