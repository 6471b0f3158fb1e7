using UnityEngine;

/// <summary>
/// Runs in the editor so the inspector checkboxes act as buttons; it disables itself once play mode
/// starts.
/// </summary>
[ExecuteInEditMode]
public class ChunkSaver : MonoBehaviour {

	//variable for the chunk
	public Chunk chunk;

	//To save the chunk
	[SerializeField]
	private bool save;

	//To regenerate the chunk
	[SerializeField]
	private bool regenerate;

	//Forces a chunk border interpollation
	[SerializeField]
	private bool interpollateBorders;

	private WorldGenerator wgen;

	void Start() {
		if (Application.isPlaying) {
			this.enabled = false;
		}
	}

	void Update () {
		chunk.Update();
		if(save) {
			// Each flag is cleared before acting so the action fires once per tick of the box.
			save = false;
			chunk.save();
		}

		if(regenerate) {
			regenerate = false;
			chunk.load(true);
		}

		if (interpollateBorders) {
			interpollateBorders = false;
			
			// The generator is looked up lazily and cached, since this only runs on demand.
			if(wgen==null) wgen = FindObjectOfType<WorldGenerator>();
			
			wgen.chunkManager.interpollateBorders((int)chunk.chunkPos.x,(int)chunk.chunkPos.y);
		}
	}
}
