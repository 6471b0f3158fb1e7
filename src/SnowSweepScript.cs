using UnityEngine;

public class SnowSweepScript : MonoBehaviour {

	public ParticleSystem snowSweepP;
	Rigidbody thisBody;

	// Use this for initialization
	void Start () {

		thisBody = GetComponent<Rigidbody> ();

	}
	
	// Update is called once per frame
	void Update () {

		// Emits spray every frame, so the amount grows with frame rate.
		if (Mathf.Abs (thisBody.velocity.magnitude) > 0.001f) {
			snowSweepP.Emit (10);
		}
	}
}
