using UnityEngine;

/// <summary>
/// CAMERA Script (follows player around)
/// Attach to MAIN CAMERA
/// </summary>


public class CameraScript : MonoBehaviour
{
	/// <summary>
	/// Follows whichever of the two players is further along +Z, centred back by half the gap
	/// between them.
	/// </summary>
	public GameObject player1, player2;
	private GameObject playerAhead;

	//Distance between players (Z-axis)
	private float playerDistance;

	//Set Offset in inspector window. Change x,y,z respecitively to get a good view angle for the camera.
	public Vector3 offset;
	//if grabOffsetAtStart is true, the program will store: transform.position - player.position
	//storing only the starting z,y offset of the camera. 

	//Speed at which the camera follows (simulates heavy cam)
	[UnityEngine.SerializeField] //allow a private variable to be edited in inspector, while staying private
	private float moveSpeed = 1;

	public bool grabOffsetAtStart = true;
	public bool grabPlayerPosAtStart = true;

	//used to initialize camera at start of program
	void Start()
	{
		if (grabOffsetAtStart)
		{
			// The camera's own x is used, so the stored offset only keeps the y and z difference
			// from player1.
			Vector3 playerVect = new Vector3(transform.position.x, player1.transform.position.y, player1.transform.position.z);
			offset = transform.position - playerVect;
			// x offset is zeroed so the camera keeps its own x.
			offset.x = 0;
		}
		// The x offset is applied once here, so the camera keeps a fixed x.
		transform.position += new Vector3(offset.x, 0, 0);
	}

	// Update is called once per frame
	void Update()
	{
		//Don't allow a player to get more than some set distance in front (Gameplay purposes)
		//Don't forget to determine which player is in front in the scene
		playerDistance = Mathf.Abs(Vector3.Distance(new Vector3(0, 0, player1.transform.position.z),
													 new Vector3(0, 0, player2.transform.position.z)
													  )
								  );
		//if player 1 is farther along z
		if (player1.transform.position.z > player2.transform.position.z)
		{
			playerAhead = player1; //player1 is in front
		}
		else
			playerAhead = player2; //player2 is in front

		//Find desired y position
		float yPos = Mathf.Lerp(transform.position.y,
						playerAhead.transform.position.y + offset.y,
						moveSpeed * Time.deltaTime);

		RaycastHit hit;

		//Shoot a raycast
		if(Physics.Raycast(transform.position, Vector3.down, out hit)) {

			//Calculate the distance between the floor and the camera
			float distanceFromGround = transform.position.y - hit.point.y;

			// If the camera is nearer the ground than the y offset, this ground-based target
			// replaces the player-based height.
			if(distanceFromGround < offset.y) {

				yPos = Mathf.Lerp(transform.position.y, hit.point.y + offset.y, moveSpeed * Time.deltaTime);
			}
		}

		/*
		 * Target position = z of player ahead + z offset
		 * x is constant at a set distance away from slope (based on given offset) 
		 * y is at height of slope (based on given offset) +- some stuff
		 */
		transform.position = new Vector3(transform.position.x,
											yPos,
			playerAhead.transform.position.z - playerDistance/2 + offset.z
							);
	}
}
