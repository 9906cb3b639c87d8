// Plain stand-in for Unity's Application: the paths a game's data lives under on this machine.
using System;
using System.IO;

namespace UnityEngine {
	public static class Application {
		public static string dataPath {
			get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
		}

		// ~/.local/share/BlockGame, made when first asked for.
		public static string persistentDataPath {
			get { return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BlockGame")).FullName; }
		}
	}
}
