// Plain stand-in for Unity's GameObject; every GameObject made is in the one scene until it is destroyed.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class GameObject : Object {
		private static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			activeSelf = true;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; }

		/// <summary>
		/// The stub calls no Awake on the new component, unlike Unity, which calls Awake when it is
		/// added.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			return (T)Attach(new T());
		}

		internal Component Attach(Component component) {
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component component in components) {
				if (component is T found) {
					return found;
				}
			}
			return null;
		}

		public void SetActiveRecursively(bool state) {
			activeSelf = state;
			for (int i = 0; i < transform.childCount; ++i) {
				transform.GetChild(i).gameObject.SetActiveRecursively(state);
			}
		}

		public static GameObject Find(string name) {
			return scene.Find(o => o.activeSelf && o.name == name);
		}

		// Calls the method, private ones too, on every component that has it.
		public void SendMessage(string methodName) {
			// A missing method is skipped silently here, while Unity by default logs a "has no
			// receiver" error.
			foreach (Component component in components) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) {
					method.Invoke(component, null);
				}
			}
		}

		internal void RemoveFromScene() {
			scene.Remove(this);
			for (int i = 0; i < transform.childCount; ++i) {
				transform.GetChild(i).gameObject.RemoveFromScene();
			}
		}
	}
}
