/*
 * Integration tests that open a scene with Scene.Open, advance it with Scene.Run, and then read
 * chunk meshes and biome colours through the World object's chunk manager. The helpers create a
 * temporary data folder, write height packs into it and read the vertex heights of one chunk. One
 * test checks that rows appear ahead of the player body, that pack heights are used, and that
 * noise-made neighbours meet at their borders. The other edits a row through ChunkSaver commands,
 * saves it and reopens the scene to read the row back.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class WorldTests
{
    const int n = WorldGenerator.chunkQuadSubDivisions;

    public static string TempWorld()
    {
        // A random folder name gives each test its own data path.
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(path, "World"));
        return path;
    }

    /// <summary>A one-row pack in the form addChunkRange reads, every height the same.</summary>
    public static void WritePack(string file, float height)
    {
        BinaryFormatter bin = new BinaryFormatter();
        using (FileStream stream = File.Create(file))
        {
            // The leading 1 goes first, then one (n+1)×(n+1) height grid for each of cX = -2, -1,
            // 0 and 1, so four chunks.
            bin.Serialize(stream, 1);
            for (int cX = -2; cX < 2; cX++)
                bin.Serialize(stream, Enumerable.Repeat(height, (n + 1) * (n + 1)).ToArray());
        }
    }

    static ChunkManager Chunks { get { return GameObject.Find("World").GetComponent<WorldGenerator>().chunkManager; } }

    static float[] Heights(int cx, int cz)
    {
        Chunk chunk;
        Assert.True(Chunks.getChunk(cx, cz, out chunk));
        // Heights come back in mesh vertex order, and the test fails if the chunk is absent.
        return chunk.mesh.vertices.Select(v => v.y).ToArray();
    }

    /// <summary>
    /// Grid coordinates are moved into world space through the World transform before biome
    /// lookups.
    /// </summary>
    static Vector3 WorldPoint(float x, float z) { return GameObject.Find("World").transform.TransformPoint(new Vector3(x, 0, z)); }

    [Fact]
    public void World_ChunksAppearAheadPacksAreLoadedAndBiomeIsRead()
    {
        string data = TempWorld();
        WritePack(Path.Combine(data, "World", "2.cnkPck"), 0);
        WritePack(Path.Combine(data, "World", "bump.rcnkPck"), 0.5f);
        Scene.Open(dataPath: data);
        Assert.Contains("chunks 20 rows 5", Scene.Run("run 2"));
        Assert.All(Heights(-2, 2), h => Assert.Equal(0, h));
        Color ice = Chunks.getBiomeAt(WorldPoint(0.5f, 2.5f));
        Assert.Equal(new[] { 0f, 1f }, new[] { ice.r, ice.a });

        Scene.Find("P1Body").transform.position = WorldPoint(0, 10.5f);
        Assert.Contains("chunks 60 rows 15", Scene.Run("run 1"));
        Assert.Equal(0, Chunks.getBiomeAt(WorldPoint(0.5f, 12.5f)).r);
        Scene.Run("run 1");
        // Rows 3 to 14 are searched for a chunk at cx 1 holding only 0.5 heights, rather than
        // assuming one row.
        int[] packed = Enumerable.Range(3, 12).Where(cz => Heights(1, cz).All(h => h == 0.5f)).ToArray();
        Assert.NotEmpty(packed);
        Color snow = Chunks.getBiomeAt(WorldPoint(1.5f, packed[0] + 0.5f));
        Assert.Equal(new[] { 1f, 0f }, new[] { snow.r, snow.a });

        // Neighbours made from noise meet without a seam.
        int row = Enumerable.Range(3, 11).First(cz => !packed.Contains(cz) && !packed.Contains(cz + 1));
        float[] left = Heights(0, row), right = Heights(1, row), ahead = Heights(0, row + 1);
        Assert.NotEqual(left, right);
        for (int i = 0; i <= n; i++)
        {
            // Vertex (i, j) sits at i*(n+1)+j, so left's last block must equal right's first
            // block, and each block's last entry must equal ahead's first.
            Assert.Equal(left[n * (n + 1) + i], right[i]);
            Assert.Equal(left[i * (n + 1) + n], ahead[i * (n + 1)]);
        }
        Assert.Equal(new Color(0, 0, 0, 0), Chunks.getBiomeAt(WorldPoint(5.5f, 3.5f)));
    }

    [Fact]
    public void ChunkSaver_SmoothsRegeneratesAndSavesARowThatLoadsBack()
    {
        string data = TempWorld();
        Scene.Open(edit: true, dataPath: data);
        string screen = Scene.Run("run 1");
        Assert.Contains("Chunk_0_1 populated", screen);
        // No pack is listed before saving.
        Assert.Contains("packs \n", screen.Replace("\r", ""));
        float[] generated = Heights(0, 1), left = Heights(-1, 1);

        Scene.Run("set Chunk_0_1 ChunkSaver interpollateBorders true", "run 1");
        float[] smoothed = Heights(-1, 1);
        Assert.NotEqual(left, smoothed);
        Assert.NotEqual(generated, Heights(0, 1));

        Scene.Run("set Chunk_0_1 ChunkSaver regenerate true", "run 2");
        // Regenerating brings back the heights from the first run.
        Assert.Equal(generated, Heights(0, 1));

        Assert.Contains("packs 1.cnkPck", Scene.Run("set Chunk_0_1 ChunkSaver save true", "run 1"));
        Scene.Open(dataPath: data);
        Scene.Run("run 2");
        // Reopening without edit loads the saved pack, so the smoothed neighbour returns.
        Assert.Equal(smoothed, Heights(-1, 1));

        // Flat ground stays flat where the chunk has no neighbours, at the track's edge and start.
        for (int cz = 0; cz < 5; cz++)
            WritePack(Path.Combine(data, "World", cz + ".cnkPck"), 0.1f);
        Scene.Open(edit: true, dataPath: data);
        Scene.Run("run 1", "set Chunk_-2_0 ChunkSaver interpollateBorders true", "run 1");
        // The small range allows for float rounding around 0.1.
        Assert.All(Heights(-2, 0), h => Assert.InRange(h, 0.0999f, 0.1001f));
    }
}
