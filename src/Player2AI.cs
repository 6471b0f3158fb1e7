using UnityEngine;

/// <summary>
/// Only lifts the object upward at a rate set by AIDifficulty.
/// </summary>
public class Player2AI : MonoBehaviour {

    public float AIDifficulty = 0.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Per frame, not per second, so the rise depends on frame rate.
        transform.position += new Vector3(0, AIDifficulty * 0.005f, 0);
	}
}
