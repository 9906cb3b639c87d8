// Plain stand-in for Unity's MonoBehaviour: the host calls Start and Update through GameObject.SendMessage.
namespace UnityEngine {
	public class MonoBehaviour : Component {
	}
}
