// Plain stand-in for Unity's Time: whatever runs the frames sets deltaTime.
namespace UnityEngine {
	public static class Time {
		public static float deltaTime;
	}
}
