using UnityEngine;

/// <summary>
/// Feeds this object's position to the world generator every frame so chunks follow it.
/// </summary>
public class PassPosition : MonoBehaviour {

    //create a reference for the object (Generator)
    WorldGenerator generator;

	// Use this for initialization
	void Start () {
        //get reference to world generator 
        //check if we can see the world generator
        GameObject worldobj = GameObject.Find("World");
        if(worldobj != null)
        {
         
            //get that reference to the world generator
            generator = worldobj.GetComponent<WorldGenerator>();
        }
	}
	
	// Update is called once per frame
	void Update () {
        //pass the player's position to the world gen
        generator.updatePlayerPos(transform.position);
	}
}
