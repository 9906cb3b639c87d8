// Plain stand-in for Unity's Object: a name, and copying and destroying GameObjects.
namespace UnityEngine {
	public class Object {
		public string name;

		// Copies the GameObject with its components (its Transform aside) as "<name>(Clone)".
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			foreach (Component component in source.components) {
				if (!(component is Transform)) {
					copy.Attach((Component)component.MemberwiseClone());
				}
			}
			copy.transform.position = position;
			return copy;
		}

		// Takes the GameObject and its children out of the scene at once.
		public static void Destroy(Object obj) {
			((GameObject)obj).RemoveFromScene();
		}
	}
}
