using UnityEngine;

/// <summary>
/// Moves the camera toward the followed object's position plus the offset captured at start, and
/// lifts it when it gets too close to the ground below.
/// </summary>
public class CameraFollow : MonoBehaviour {

	//Object to follow with the camera
	public Transform objectToFollow;

	//Camera offset from the object to follow
	Vector3 offset;

	//The speed at which the camera is moving at in the air
	float moveSpeed = 10f;

	//The neede distance between the camera and the ground (if the camera goes above or below it won't shake) 
	float minHeight = 20;

	//Camera strictness: how fast the camera is going to adjust its position to the desired position.
	public float strictness = 0.95f;

	void Start () {

		//Take the slope from the object to follow
		offset = transform.position - objectToFollow.position;
	}

	void Update () {
		
		//Calculate the desired camera position
		Vector3 desiredPos = objectToFollow.position - (transform.position - offset);

		//Update the position with the strictness and the vectors above
		transform.position += desiredPos * strictness;

		RaycastHit hit;

		//Shoot a raycast
		if(Physics.Raycast(transform.position, Vector3.down, out hit)) {

			//Calculate the distance between the floor and the camera
			float distanceFromGround = transform.position.y - hit.point.y;

			if(distanceFromGround < minHeight) {

				// Lerps toward the point minHeight above the ground below.
				transform.position = Vector3.Lerp(transform.position, hit.point + Vector3.up * minHeight, moveSpeed * Time.deltaTime);
			}
		}
	}
}
