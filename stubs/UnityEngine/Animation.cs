// Stand-in for UnityEngine.Animation, Animator and CanvasGroup (the Unity engine is not here): they
// hold their values and play nothing. Animation.Play names the clip it was asked to play; clips have
// no length here, so a clip played ends on a later frame (isPlaying only in the frame of Play).
namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Animation : Behaviour
	{
		public string playing;
		public WrapMode wrapMode;
		int playedFrame;

		public bool isPlaying {
			get { return playing != null && playedFrame == Time.frameCount; }
		}

		public bool Play() {
			playing = string.Empty;
			playedFrame = Time.frameCount;
			return true;
		}

		public bool Play(string animation) {
			playing = animation;
			playedFrame = Time.frameCount;
			return true;
		}

		public void Stop() {
			playing = null;
		}
	}

	public class Animator : Behaviour
	{
		public string lastTrigger;

		public void SetTrigger(string name) {
			lastTrigger = name;
		}
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
		public bool interactable = true;
	}
}
