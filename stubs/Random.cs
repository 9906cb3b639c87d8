// Plain stand-in for Unity's Random.
namespace UnityEngine {
	public static class Random {
		private static readonly System.Random random = new System.Random();

		// The maximum is excluded, as in Unity's integer Range.
		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}
}
