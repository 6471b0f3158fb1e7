using UnityEngine;

/// <summary>
/// Applies a drag impulse at a local point, scaled by the biome under that point.
/// </summary>
public class FrictionPoint : MonoBehaviour {
	WorldGenerator worldGenerator;
	public Vector3 localPoint; //point position from which the force will be relative
	private Rigidbody thisRigidbody;
	private BoxCollider boxCollider;

	public float snowFriction;
	public float iceFriction;
	public float baseFriction;
	Vector3 velocity;
	Vector3 previousPos;

	//this updates previous position without adding one frame of drag (call this every time 
	//you teleport character so that the friction force won't glitch-out on next update)
	public void Reset() {
		// Call after teleporting so the next step does not see the jump as velocity.
		previousPos = transform.TransformPoint(localPoint);
	}

	// Use this for initialization
	void Start() {
		thisRigidbody = GetComponent<Rigidbody>();
		boxCollider = GetComponent<BoxCollider>();
		previousPos = transform.TransformPoint(localPoint);

		//get world gen
		GameObject worldObj = GameObject.Find("World");
		if (worldObj != null) {
			worldGenerator = worldObj.GetComponent<WorldGenerator>();
			if (worldGenerator == null) Debug.LogError("Can't find world generator");
		}
	}

	void FixedUpdate() {
		float fricScale = baseFriction;
		// Biome colour at the point: red weights snow friction and alpha weights ice friction.
		Color biomeColor =  worldGenerator.chunkManager.getBiomeAt(transform.TransformPoint(localPoint));
		//R for snow, A for ice
		float snowness = biomeColor.r;
		float iceness = biomeColor.a;

		Vector3 point = transform.TransformPoint(localPoint);
		// Velocity is displacement per physics step, not per second, so the friction values are
		// tuned to the fixed timestep.
		velocity = point - previousPos;
		previousPos = point;

		fricScale += (iceFriction * iceness) + (snowFriction * snowness) ;

		// Impulse opposes motion and is scaled by mass, e.g. 0.5 units moved with friction 0.2 and
		// mass 10 gives an impulse of 1 backward.
		Vector3 force = -velocity * fricScale * thisRigidbody.mass;
		Debug.DrawRay(point, force * 3, Color.red);
		thisRigidbody.AddForceAtPosition(force, point, ForceMode.Impulse);
	}
	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(transform.TransformPoint(localPoint), 0.1f);
	}
}
