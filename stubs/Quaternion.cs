// Plain stand-in for Unity's Quaternion: the stand-in does no rotation, so only identity exists.
namespace UnityEngine {
	public struct Quaternion {
		public static readonly Quaternion identity = new Quaternion();
	}
}
