/*
 * Keeps a rigidbody on the terrain. Start drops it onto the ground below, and Update re-snaps its
 * position each frame while easing its forward axis toward the surface normal. FixedUpdate pushes
 * it downhill along the slope.
 */
using UnityEngine;

public class StickToGround : MonoBehaviour {

	Rigidbody rigidBody;

	public LayerMask terrainLayers;
	public float offsetOfGround;
    public float steepness;

    Vector3 upVector;
	// Use this for initialization
	void Start () {
		rigidBody = GetComponent<Rigidbody>();
		GameObject world = GameObject.Find("World");

		if (world != null) {
			upVector = world.transform.up;
		}
		RaycastHit hit;
		Physics.Raycast (rigidBody.position + upVector * 50, - upVector*100, out hit, 1000, terrainLayers);

		Debug.DrawRay (rigidBody.position - upVector * 50, upVector * 100, Color.blue);

		if (hit.collider != null) {
			Debug.DrawRay (rigidBody.position, hit.normal, Color.red);

			rigidBody.position = hit.point + hit.normal * offsetOfGround;

			transform.rotation = Quaternion.LookRotation (hit.normal, Vector3.ProjectOnPlane(transform.up, hit.normal));
		}
	}
	
	// Update is called once per frame
	void Update () {
		RaycastHit hit;
		// Casts from 10 above along a ray 20 long, so ground more than 10 units above or below is
		// missed and the object is left unsnapped.
		Physics.Raycast (rigidBody.position + upVector * 10, -upVector, out hit, 20, terrainLayers);

		Debug.DrawRay (rigidBody.position - upVector * 50, upVector * 100, Color.blue);
		if (hit.collider != null) {
			Debug.DrawRay (rigidBody.position, hit.normal, Color.red);

			rigidBody.position = hit.point + hit.normal * offsetOfGround;

			// A factor of deltaTime*10 covers about a sixth of the remaining turn per frame at 60
			// frames per second.
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (hit.normal, Vector3.ProjectOnPlane(transform.up, hit.normal)), Time.deltaTime*10);
		}

	}

	private void FixedUpdate() {

		RaycastHit hit;
		Physics.Raycast (rigidBody.position + upVector * 50, -upVector , out hit, 200, terrainLayers);
		if (hit.collider != null) {
			// Removing the up component leaves the normal's horizontal part, which points
			// downhill. Flat ground gives zero; a 30-degree slope gives length 0.5, so the force
			// is half of steepness.
			Vector3 dir = Vector3.ProjectOnPlane(hit.normal, - upVector);

			rigidBody.AddForce(dir * steepness);
		}
	}
}
