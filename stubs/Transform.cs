// Plain stand-in for Unity's Transform: a parent, children and a position, with no rotation or scale.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		private readonly List<Transform> children = new List<Transform>();
		private Transform _parent;
		public Vector3 position;

		public Transform parent {
			get { return _parent; }
			set {
				if (_parent != null) {
					_parent.children.Remove(this);
				}
				_parent = value;
				if (value != null) {
					value.children.Add(this);
				}
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public Transform FindChild(string name) {
			return children.Find(c => c.gameObject.name == name);
		}
	}
}
