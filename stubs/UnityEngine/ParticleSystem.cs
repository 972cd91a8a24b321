// Stand-in for UnityEngine.ParticleSystem (the Unity engine is not here): it holds its values and
// shows nothing; Emit counts the particles asked for.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate;
		public int emitted;

		public void Emit(int count) {
			emitted += count;
		}
	}
}
