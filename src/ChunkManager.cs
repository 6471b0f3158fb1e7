/*
 * Keeps a strip of terrain chunks four wide in x (-2 to 1) that grows along z as the player moves
 * forward. addChunkRange reads a row count from a pack file for that z, or sometimes from a
 * randomly chosen one. It then creates that many rows of chunks and hands the open stream to each
 * chunk's load. updatePlayerPos and getBiomeAt turn positions into chunk coordinates in the World
 * object's local space. interpollateBorders blurs the heights of a 3x3 block of chunks and writes
 * them back. keys and chunks are parallel lists, and each key holds a chunk's x, z and index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ChunkManager
{
    /// <summary>
    /// Looked up by the name "World" on first use; its local space is the space chunk coordinates
    /// are measured in.
    /// </summary>
    private GameObject world;
    private Vector3 playerChunkCoord;
    /// <summary>
    /// The z passed to the latest addChunkRange call; updatePlayerPos starts loading from here.
    /// </summary>
    private int lastCZCoord;

    /// <summary>
    /// Each key is (chunk x, chunk z, index into chunks), so the two lists must be added to and
    /// cleared together.
    /// </summary>
    [SerializeField]
    private List<Vector3> keys = new List<Vector3>();
    [SerializeField]
    private List<Chunk> chunks = new List<Chunk>();

    /// <summary>
    /// Number of rows ahead of the player's row that updatePlayerPos requires to be loaded.
    /// </summary>
    private int visionRange = 4;

    public ChunkManager()
    {
    }

    public void addChunkRange(int cz)
    {
        // One row is loaded when no pack file is used.
        int chunksToLoad = 1;
        string directory = Application.dataPath + "\\World\\";
        System.IO.FileStream stream = null;

        if (System.IO.File.Exists(directory + cz + ".cnkPck"))
        {
            stream = System.IO.File.Open(directory + cz + ".cnkPck", System.IO.FileMode.Open);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The first object in the pack is the row count, and the rest of the stream is left
            // for the chunks to read.
            chunksToLoad = (int)bin.Deserialize(stream);
        }
        else
        {
            // Seeding with seed plus cz makes the random choice repeatable, so the same seed and
            // row always pick the same pack.
            UnityEngine.Random.InitState(WorldGenerator.seed + cz);

            // A pack is used for about 30% of rows.
            if (UnityEngine.Random.value < 0.3f)
            {
                string[] files = System.IO.Directory.GetFiles(directory, "*.rcnkPck");
                // With no pack files, chunksToLoad stays 1 and stream stays null.
                if (files.Length == 0) { }
                else
                {
                    string file = files[UnityEngine.Random.Range(0, files.Length)];

                    stream = System.IO.File.Open(file, System.IO.FileMode.Open);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    chunksToLoad = (int)bin.Deserialize(stream);
                }
            }
        }

        // For example, cz = 10 and chunksToLoad = 3 give rows 10, 11 and 12, with x from -2 to 1
        // in each, so at most 12 chunks.
        for (int cZ = cz; cZ < cz + chunksToLoad; cZ++)
        {
            for (int cX = -2; cX < 2; cX++)
            {
                // Already loaded positions are skipped, so overlapping calls do not create
                // duplicates.
                if (hasChunk(cX, cZ))
                    continue;

                // The stored index is the count before Add, which is the new chunk's position in
                // chunks.
                keys.Add(new Vector3(cX, cZ, chunks.Count));
                chunks.Add(new Chunk(new Vector2(cX, cZ)));

                // Every chunk in the range reads from the same stream in turn; it is null when no
                // pack was opened.
                chunks[chunks.Count - 1].load(false, stream);
            }
            lastCZCoord = cz;
        }

        // The stream is closed only after every chunk in the range has read from it.
        if (stream != null)
            stream.Close();
    }

    public void updatePlayerPos(Vector3 playerPos)
    {
        if(!world)
        {
            world = GameObject.Find("World");
        }

        Vector3 relPos = world.transform.InverseTransformPoint(playerPos);
        // Each axis is floored, so local (2.7, y, -0.3) gives chunk (2, 0, -1); one chunk covers
        // one local unit.
        playerChunkCoord = new Vector3(Mathf.Floor(relPos.x), 0, Mathf.Floor(relPos.z));

		// For example, player row 5 with visionRange 4 gives 9; if lastCZCoord is 7, rows 7, 8 and
		// 9 are requested.
		int maxVision = (int)playerChunkCoord.z + visionRange;
        if (maxVision > lastCZCoord)
        {
            for(int i = lastCZCoord; i <= maxVision; i++)
            {
                addChunkRange(i);
            }
        }
    }

    public Color getBiomeAt(Vector3 worldPos)
    {
        if (!world)
        {
            world = GameObject.Find("World");
        }

        Vector3 relPos = world.transform.InverseTransformPoint(worldPos);

        Vector3 cPos = new Vector3(Mathf.Floor(relPos.x), 0, Mathf.Floor(relPos.z));

        Chunk c;
        // Positions with no loaded chunk give transparent black.
        if (!getChunk((int)cPos.x, (int)cPos.z, out c))
            return new Color(0, 0, 0, 0);

        // The chunk receives the offset inside it, with x and z in [0, 1).
        return c.getBiomeAt(relPos - cPos);
    }

    public void Update()
    {
        foreach (Chunk chunk in chunks)
        {
            chunk.Update();
        }
    }

    /// <summary>
    /// A symmetric 9x9 weight table that peaks at the centre, used by interpollateBorders;
    /// kernelSize must match its side.
    /// </summary>
    float[,] gausianKernel = new float[,]{{0.006693f, 0.00832f, 0.00972f, 0.01067f, 0.011007f, 0.01067f, 0.00972f, 0.00832f, 0.006693f},
                                          {0.00832f, 0.010343f, 0.012082f, 0.013264f, 0.013682f, 0.013264f, 0.012082f, 0.010343f, 0.00832f},
                                          {0.00972f, 0.012082f, 0.014114f, 0.015494f, 0.015983f, 0.015494f, 0.014114f, 0.012082f, 0.00972f},
                                          {0.01067f, 0.013264f, 0.015494f, 0.017009f, 0.017546f, 0.017009f, 0.015494f, 0.013264f, 0.01067f},
                                          {0.011007f, 0.013682f, 0.015983f, 0.017546f, 0.0181f, 0.017546f, 0.015983f, 0.013682f, 0.011007f},
                                          {0.01067f, 0.013264f, 0.015494f, 0.017009f, 0.017546f, 0.017009f, 0.015494f, 0.013264f, 0.01067f},
                                          {0.00972f, 0.012082f, 0.014114f, 0.015494f, 0.015983f, 0.015494f, 0.014114f, 0.012082f, 0.00972f},
                                          {0.00832f, 0.010343f, 0.012082f, 0.013264f, 0.013682f, 0.013264f, 0.012082f, 0.010343f, 0.00832f},
                                          {0.006693f, 0.00832f, 0.00972f, 0.01067f, 0.011007f, 0.01067f, 0.00972f, 0.00832f, 0.006693f}};
                                        const int kernelSize = 9;

    /// <summary>
    /// Copies a chunk's vertex heights into the shared grid at the given offset. Vertex x2*(n+1)+y2
    /// maps to cell [offsetX+x2, offsetY+y2], where n is chunkQuadSubDivisions. Missing or
    /// ungenerated chunks are skipped and leave NaN.
    /// </summary>
    private void fillHeights(ref float[,] heights, ref Chunk chunk, int offsetX, int offsetY)
    {
        if (chunk == null || chunk.getState() < Chunk.STATE.generated)
            return;

        // The cached vertex array is filled once; storeHeights later writes into this same copy.
        if (chunk.verticesCopy == null || chunk.verticesCopy.Length == 0)
            chunk.verticesCopy = chunk.mesh.vertices;

        for (int y2 = 0; y2 <= WorldGenerator.chunkQuadSubDivisions; y2++)
        {
            for (int x2 = 0; x2 <= WorldGenerator.chunkQuadSubDivisions; x2++)
            {
                float xx = heights[offsetX + x2, offsetY + y2];
                // Edge cells are shared by adjacent chunks; if one was already filled, it is
                // averaged, so 2 and 4 become 3.
                if (!float.IsNaN(xx))
                    xx = (xx + chunk.verticesCopy[x2 * (WorldGenerator.chunkQuadSubDivisions + 1) + y2].y) / 2;
                else
                    xx = chunk.verticesCopy[x2 * (WorldGenerator.chunkQuadSubDivisions + 1) + y2].y;

                heights[offsetX + x2, offsetY + y2] = xx;
            }
        }
    }

    /// <summary>
    /// Writes grid heights back through the same index mapping, then rebuilds the chunk. It skips
    /// the same chunks fillHeights skipped, so verticesCopy is set by then.
    /// </summary>
    private void storeHeights(ref float[,] heights, ref Chunk chunk, int offsetX, int offsetY)
    {
        if (chunk == null || chunk.getState() < Chunk.STATE.generated)
            return;

        for (int y2 = 0; y2 <= WorldGenerator.chunkQuadSubDivisions; y2++)
        {
            for (int x2 = 0; x2 <= WorldGenerator.chunkQuadSubDivisions; x2++)
            {
                chunk.verticesCopy[x2 * (WorldGenerator.chunkQuadSubDivisions + 1) + y2].y = heights[offsetX + x2, offsetY + y2];
            }
        }

        // Reassigning vertices is what moves the mesh; editing the copy alone changes nothing
        // visible.
        chunk.mesh.vertices = chunk.verticesCopy;
        chunk.mesh.RecalculateNormals();
        chunk.mesh.RecalculateBounds();
        // The collider is reassigned so collisions follow the new shape.
        chunk.collider.sharedMesh = chunk.mesh;
        chunk.populate(true);
    }

    /// <summary>
    /// The grid is 3n+1 per side, because three chunks of n+1 vertices share two edges; for n = 16
    /// that is 49. Nothing changes if the centre chunk is missing.
    /// </summary>
    public void interpollateBorders(int cx, int cz)
    {
        float[,] currentHeights = new float[WorldGenerator.chunkQuadSubDivisions * 3 + 1, WorldGenerator.chunkQuadSubDivisions * 3 + 1];
        // NaN marks heights that no loaded chunk has filled.
        for (int x = 0; x < currentHeights.GetLength(0); x++)
            for (int y = 0; y < currentHeights.GetLength(1); y++)
                currentHeights[x, y] = float.NaN;

        Chunk adj0, adj1, adj2, adj3, adj4, adj5, adj6, adj7, me;
        if (!getChunk(cx, cz, out me))
            return;

        getChunk(cx - 1, cz - 1, out adj0);
        fillHeights(ref currentHeights, ref adj0, 0, 0);

        getChunk(cx - 1, cz, out adj1);
        fillHeights(ref currentHeights, ref adj1, 0, WorldGenerator.chunkQuadSubDivisions);

        getChunk(cx - 1, cz + 1, out adj2);
        fillHeights(ref currentHeights, ref adj2, 0, 2 * WorldGenerator.chunkQuadSubDivisions);

        /*-------------------------------------------------------------------------------------*/

        getChunk(cx, cz - 1, out adj3);
        fillHeights(ref currentHeights, ref adj3, WorldGenerator.chunkQuadSubDivisions, 0);

        fillHeights(ref currentHeights, ref me, WorldGenerator.chunkQuadSubDivisions, WorldGenerator.chunkQuadSubDivisions);

        getChunk(cx, cz + 1, out adj4);
        fillHeights(ref currentHeights, ref adj4, WorldGenerator.chunkQuadSubDivisions, 2 * WorldGenerator.chunkQuadSubDivisions);

        /*-------------------------------------------------------------------------------------*/

        getChunk(cx + 1, cz - 1, out adj5);
        fillHeights(ref currentHeights, ref adj5, 2 * WorldGenerator.chunkQuadSubDivisions, 0);

        getChunk(cx + 1, cz, out adj6);
        fillHeights(ref currentHeights, ref adj6, 2 * WorldGenerator.chunkQuadSubDivisions, WorldGenerator.chunkQuadSubDivisions);

        getChunk(cx + 1, cz + 1, out adj7);
        fillHeights(ref currentHeights, ref adj7, 2 * WorldGenerator.chunkQuadSubDivisions, 2 * WorldGenerator.chunkQuadSubDivisions);

        /*-------------------------------------------------------------------------------------*/

        int height = Mathf.FloorToInt(kernelSize * 0.5f);
        // The blur reads from this copy, so cells already blurred do not feed into their
        // neighbours.
        float[,] sourceHeights = (float[,])currentHeights.Clone();

        // Cells within 4 of the outer edge are not blurred and keep their filled value or NaN.
        for (int x = height; x < WorldGenerator.chunkQuadSubDivisions * 3 + 1 - height; x++)
        {
            for (int y = height; y < WorldGenerator.chunkQuadSubDivisions * 3 + 1 - height; y++)
            {
                // Missing heights are left out and the kernel is weighted by what is there.
                float value = 0, weight = 0;
                for (int xk = -height; xk <= height; xk++)
                {
                    for (int yk = -height; yk <= height; yk++)
                    {
                        if (float.IsNaN(sourceHeights[x + xk, y + yk]))
                            continue;
                        value += sourceHeights[x + xk, y + yk] * gausianKernel[xk + height, yk + height];
                        weight += gausianKernel[xk + height, yk + height];
                    }
                }
                // If every cell under the kernel is NaN, 0/0 gives NaN, so the cell stays marked
                // as missing.
                currentHeights[x, y] = value / weight;
            }
        }

        // All nine chunks are written back, so both sides of each seam end up with the same
        // heights.
        storeHeights(ref currentHeights, ref adj0, 0, 0);
        storeHeights(ref currentHeights, ref adj1, 0, WorldGenerator.chunkQuadSubDivisions);
        storeHeights(ref currentHeights, ref adj2, 0, 2 * WorldGenerator.chunkQuadSubDivisions);
        storeHeights(ref currentHeights, ref adj3, WorldGenerator.chunkQuadSubDivisions, 0);
        storeHeights(ref currentHeights, ref me, WorldGenerator.chunkQuadSubDivisions, WorldGenerator.chunkQuadSubDivisions);
        storeHeights(ref currentHeights, ref adj4, WorldGenerator.chunkQuadSubDivisions, 2 * WorldGenerator.chunkQuadSubDivisions);
        storeHeights(ref currentHeights, ref adj5, 2 * WorldGenerator.chunkQuadSubDivisions, 0);
        storeHeights(ref currentHeights, ref adj6, 2 * WorldGenerator.chunkQuadSubDivisions, WorldGenerator.chunkQuadSubDivisions);
        storeHeights(ref currentHeights, ref adj7, 2 * WorldGenerator.chunkQuadSubDivisions, 2 * WorldGenerator.chunkQuadSubDivisions);
    }

    /// <summary>
    /// Scans every key linearly; a chunk's z is stored in the key's y component.
    /// </summary>
    public bool hasChunk(int cx, int cz)
    {
        int index = -1;
        foreach (Vector3 key in keys)
        {
            if (key.x == cx && key.y == cz)
            {
                index = (int)key.z;
            }
        }

        if (index == -1)
            return false;
        else
            return true;

    }

    /// <summary>
    /// Uses the same scan as hasChunk, and the last matching key wins; chunk is null when false is
    /// returned.
    /// </summary>
    public bool getChunk(int cx, int cz, out Chunk chunk)
    {
        int index = -1;
        chunk = null;
        foreach (Vector3 key in keys)
        {
            if (key.x == cx && key.y == cz)
            {
                index = (int)key.z;
            }
        }

        if (index == -1)
            return false;

        chunk = chunks[index];
        return true;
    }

    /// <summary>
    /// Destroys each chunk and then empties both lists, so they stay the same length.
    /// </summary>
    public void clear()
    {
        foreach(Chunk chunk in chunks)
        {
            chunk.destroy();
        }
        chunks.Clear();
        keys.Clear();
    }
}
