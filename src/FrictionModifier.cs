using UnityEngine;

/// <summary>
/// Holds a per-trigger friction value; nothing shown here reads it.
/// </summary>
public class FrictionModifier : MonoBehaviour {
	
	//Friction multiplier for this biome trigger
	public float friction;

}
