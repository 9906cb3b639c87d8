using UnityEngine;

// The scene, PlayerPrefs and the current block are static, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class TestScene {
	// A fresh scene, built as the example builds it, after taking the last one out.
	public static WeaponsManager Build() {
		foreach (string name in new[] { "World", "HUD Message", "Player", "Laser" }) {
			GameObject old = GameObject.Find(name);
			if (old != null) {
				Object.Destroy(old);
			}
		}
		return Example.BuildScene();
	}
	
	public static World World {
		get { return GameObject.Find("World").GetComponent<World>(); }
	}
}
