// Plain stand-in for Unity's AudioSource: it plays no sound and keeps that it was played.
namespace UnityEngine {
	public class AudioSource : Component {
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
		}
	}
}
