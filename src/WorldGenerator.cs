using UnityEngine;

/// <summary>
/// Sits on the object named "World", one local unit of which is one chunk; hands player positions
/// to the chunk manager and lets it build its chunks every frame.
/// </summary>
public class WorldGenerator : MonoBehaviour {

	//Offsets the noise the chunks are made from, and the choice of random packs
	public static int seed;

	//Grid squares on a chunk's side
	public const int chunkQuadSubDivisions = 16;

	public ChunkManager chunkManager = new ChunkManager();

	public void updatePlayerPos(Vector3 playerPos) {
		chunkManager.updatePlayerPos(playerPos);
	}

	void Update () {
		chunkManager.Update();
	}
}
