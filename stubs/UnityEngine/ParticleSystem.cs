// Stand-in for UnityEngine.ParticleSystem (the Unity engine is not here): it holds its values and
// shows nothing, Emit included.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float emissionRate;
		public bool enableEmission = true;
		public float startSpeed = 5f;
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}

		public void Emit(int count) {
		}
	}
}
