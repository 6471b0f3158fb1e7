using UnityEngine;

/// <summary>
/// Records the last object tagged Player inside the trigger; the manager reads and clears it.
/// </summary>
public class KillBoxScript : MonoBehaviour {
    public GameObject playerTouching;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnTriggerStay(Collider other)
    {
        // Set every physics step while overlapping, so clearing it only lasts until the next step
        // if the player stays inside.
        if(other.gameObject.tag == "Player")
        {
            playerTouching = other.gameObject;
        }    
    }
}
