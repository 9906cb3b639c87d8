// Plain stand-in for Unity's Resources: the host puts each asset at its path with Add.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Resources {
		private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static void Add(string path, Object asset) {
			assets[path] = asset;
		}

		public static Object Load(string path) {
			Object asset;
			return assets.TryGetValue(path, out asset) ? asset : null;
		}
	}
}
