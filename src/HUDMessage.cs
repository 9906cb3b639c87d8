using UnityEngine;

public class HUDMessage : MonoBehaviour {
	// The text that the HUD shows.
	public string Message;
	
	public void ShowMessage(string text) {
		Message = text;
	}
}
