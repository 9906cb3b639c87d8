/*
 * Flies the object to the ShootTowards target at Speed units a second, then destroys it.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	public float Speed = 40;
	private Vector3 destination;
	
	public void ShootTowards(Vector3 destination) {
		this.destination = destination;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, destination, Speed * Time.deltaTime);
		// The exact compare holds because MoveTowards returns the target itself on the last step.
		if (transform.position == destination) {
			Destroy(gameObject);
		}
	}
}
