/*
 * Plays the game end to end by feeding typed command lines (key, axis, set, run) to
 * Program.Execute. Each test then checks the text that Run captures from Program.screen, or the
 * objects reached through EngineLoop.Objects. Every test starts with Scene.Open, which clears
 * input left in the static Input class and picks the data folder before calling Program.Open. Most
 * tests then chain Scene.Start and some Scene.Strokes before asserting. Tests run one at a time
 * because engine, input and scene state are all static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the start's scene with typed lines, as a player would.</summary>
static class Scene
{
    /// <summary>
    /// Space is held for a single run, and the 1 + 260 runs equal the match test's 1 + 100 + 160,
    /// after which that test finds the timer text blank.
    /// </summary>
    public static readonly string[] Start = { "key Space down", "run 1", "key Space up", "run 260" };

    /// <summary>
    /// Input keeps its keys and axes between tests, so Space is released and all eight stick axes
    /// of both players are zeroed. dataPath defaults to an Assets folder beside the test binaries,
    /// and a test may point it at a world folder of its own.
    /// </summary>
    public static void Open(bool edit = false, string dataPath = null)
    {
        Application.dataPath = dataPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        Input.SetKey("Space", false);
        foreach (string axis in new[] { "X1", "Y1", "X2", "Y2" })
        {
            Input.SetAxis("P1" + axis, 0);
            Input.SetAxis("P2" + axis, 0);
        }
        Program.Open(edit);
    }

    public static string Run(params string[] lines)
    {
        StringWriter screen = new StringWriter();
        // Each call gets a fresh writer, so the returned text holds only the output of these
        // lines.
        Program.screen = screen;
        foreach (string line in lines)
            Program.Execute(line);
        return screen.ToString();
    }

    /// <summary>Both arms reach forward, sweep back while open, then come forward closed.</summary>
    public static string[] Strokes(string player, int count)
    {
        // Each stroke is three phases of 10 runs, 30 runs in all: both Y axes go from -0.7 to 0.7,
        // then to -1 with X back at 0.
        List<string> lines = new List<string>();
        for (int i = 0; i < count; i++)
            lines.AddRange(new[] {
                "axis " + player + "X1 -0.7", "axis " + player + "Y1 -0.7", "axis " + player + "X2 0.7", "axis " + player + "Y2 -0.7", "run 10",
                "axis " + player + "Y1 0.7", "axis " + player + "Y2 0.7", "run 10",
                "axis " + player + "X1 0", "axis " + player + "X2 0", "axis " + player + "Y1 -1", "axis " + player + "Y2 -1", "run 10" });
        return lines.ToArray();
    }

    /// <summary>
    /// Unlike GameObject.Find, this also returns inactive objects, and it throws when no object has
    /// the name.
    /// </summary>
    public static GameObject Find(string name) { return EngineLoop.Objects.First(o => o.name == name); }
    public static Vector3 Body(int player) { return Find("P" + player + "Body").transform.position; }
    public static float Speed(int player) { return Find("P" + player + "Body").GetComponent<Rigidbody>().velocity.magnitude; }
    public static GameplayManager Manager { get { return Find("GameplayManager").GetComponent<GameplayManager>(); } }

    public static int Flakes(int player)
    {
        // A snowflake counts only while its UI object is active.
        return (player == 1 ? Manager.P1SnowflakesUI : Manager.P2SnowflakesUI).Count(f => f.activeSelf);
    }
}

public class GameTests
{
    [Fact]
    public void Match_PlayedByTypedInput_ScoresRestartsRoundsEndsWithAWinnerAndReloads()
    {
        Scene.Open();
        Assert.Contains("title alpha 1.00", Scene.Run("run 1"));
        string screen = Scene.Run("key Space down", "run 1", "key Space up", "run 100");
        Assert.Contains("title alpha -0.02", screen);
        // Partway through the countdown the timer shows 1, 2 or 3, and 160 runs later it is blank.
        Assert.Matches("timer \"[123]\"", screen);
        Assert.Contains("timer \"\"", Scene.Run("run 160"));

        // Player 1 pulls ahead until player 2 falls behind the camera, into the kill box there.
        for (int i = 0; i < 40 && Scene.Flakes(1) == 0; i++)
            Scene.Run(Scene.Strokes("P1", 1));
        Assert.Equal(1, Scene.Flakes(1));
        Assert.Equal(0, Scene.Flakes(2));
        Assert.True(Vector3.Distance(Scene.Body(2), Scene.Manager.startPosP2) < 1, "the round restarts at the start");
        float alpha = Scene.Manager.P1SnowflakesUI[0].GetComponent<SpriteRenderer>().color.a;
        Scene.Run("run 10");
        Assert.True(Scene.Manager.P1SnowflakesUI[0].GetComponent<SpriteRenderer>().color.a > alpha, "the snowflake fades in");

        // Each pass replaces screen with one stroke's output, and the loop stops at the first
        // stroke that prints the win, within 100 strokes.
        for (int i = 0; i < 100 && !screen.Contains("Wins!"); i++)
            screen = Scene.Run(Scene.Strokes("P1", 1));
        Assert.Contains("center \"Player 1 Wins!\"", screen);
        Assert.Equal(3, Scene.Flakes(1));

        // Pressing Space after the win is expected to reload: the score, the centre text and the
        // title are checked as reset.
        Scene.Run("key Space down", "run 2", "key Space up");
        Assert.Equal(0, Scene.Flakes(1));
        Assert.False(Scene.Manager.CenterUI.activeSelf);
        Assert.True(Scene.Manager.titleUI.GetComponent<Image>().color.a > 0.9f);
    }

    [Fact]
    public void KillBoxes_ScoreOnlyOnceControlIsOn()
    {
        // The scene's three kill boxes, then a scene with only two.
        foreach (int boxes in new[] { 3, 2 })
        {
            Scene.Open();
            // Skip(3 - boxes) drops boxes from the front, so 3 keeps all of them and 2 drops the
            // first.
            Scene.Manager.killBoxObj = Scene.Manager.killBoxObj.Skip(3 - boxes).ToArray();
            // Player 2 starts at z -60, far behind player 1. No snowflake is scored in the first
            // 191 runs, and one is scored by 211.
            Scene.Run("set GameplayManager GameplayManager grabStartPosAtStart false",
                      "set GameplayManager GameplayManager startPosP1 -5,0.64,5.35",
                      "set GameplayManager GameplayManager startPosP2 5,5,-60",
                      "key Space down", "run 1", "key Space up", "run 190");
            Assert.Equal(0, Scene.Flakes(1));
            Scene.Run("run 20");
            Assert.Equal(1, Scene.Flakes(1));
        }
    }

    [Fact]
    public void Steering_ArmsFollowTheSticksAndPushesMoveThePlayer()
    {
        Scene.Open();
        Scene.Run("run 2");
        Transform world = Scene.Find("World").transform;
        // Height is read in World's local frame, so a tilted World still shows sliding downhill as
        // a falling y.
        float height = world.InverseTransformPoint(Scene.Body(2)).y;
        Scene.Run(Scene.Start);
        Assert.True(world.InverseTransformPoint(Scene.Body(2)).y < height - 0.001f, "the body slides downhill");
        Vector3 p1 = Scene.Body(1), p2 = Scene.Body(2);

        Transform hand = Scene.Find("P1LeftArm2").transform;
        Scene.Run("axis P1X1 -0.7", "axis P1Y1 -0.7", "run 10");
        // The hand's z is taken relative to the body, so the body's own sliding does not count as
        // arm motion.
        float forward = hand.position.z - Scene.Body(1).z;
        Scene.Run("axis P1Y1 0.7", "run 10");
        Assert.True(forward - (hand.position.z - Scene.Body(1).z) > 0.8f, "the arm follows the stick back");

        Scene.Run(Scene.Strokes("P1", 6));
        Assert.True(Scene.Body(1).z - p1.z > 5, "player 1 slides on");
        Assert.True(Scene.Speed(1) > 1);
        Assert.True(Math.Abs(Scene.Body(2).z - p2.z) < 1.5f, "player 2 stays");
    }

    [Fact]
    public void Steering_PushesOnIceGiveLessSpeedThanOnSnow()
    {
        string ice = WorldTests.TempWorld();
        // Five chunk packs, z 0 to 4, are each written with 0, and the test then expects the
        // ground to read as all ice.
        for (int cz = 0; cz < 5; cz++)
            WorldTests.WritePack(Path.Combine(ice, "World", cz + ".cnkPck"), 0);
        float[] speeds = new float[2];
        foreach (int run in new[] { 0, 1 })
        {
            Scene.Open(dataPath: run == 0 ? null : ice);
            string screen = Scene.Run(Scene.Start.Concat(Scene.Strokes("P1", 3)).ToArray());
            Assert.Contains(run == 0 ? "ground snow 1.00 ice 0.00" : "ground snow 0.00 ice 1.00", screen.Split('\n').Last(l => l.StartsWith("P1", StringComparison.Ordinal)));
            speeds[run] = Scene.Speed(1);
        }
        // On ice the player must still move, but at under half the snow speed; for example, 3 on
        // snow allows just under 1.5 on ice.
        Assert.True(speeds[1] > 0 && speeds[1] < speeds[0] / 2, "snow " + speeds[0] + ", ice " + speeds[1]);
    }

    [Fact]
    public void Steering_NothingMovesWhereThereIsNoChunk()
    {
        Scene.Open();
        // Player 1 starts at x 1000, and the asserts expect no movement, no speed and no spray
        // there.
        string screen = Scene.Run(new[] {
            "set GameplayManager GameplayManager grabStartPosAtStart false",
            "set GameplayManager GameplayManager startPosP1 1000,0,5",
            "set GameplayManager GameplayManager startPosP2 5,0.64,5.35" }.Concat(Scene.Start).Concat(Scene.Strokes("P1", 3)).ToArray());
        Assert.Equal(new Vector3(1000, 0, 5).ToString(), Scene.Body(1).ToString());
        Assert.Equal(0, Scene.Speed(1));
        Assert.Equal(0, Scene.Find("P1Spray").GetComponent<ParticleSystem>().emitted);
        Assert.Contains("body (1000.00, 0.00, 5.00) speed 0.00 ground snow 0.00 ice 0.00", screen);
    }

    [Fact]
    public void Cameras_MainCentresBehindTheLeaderAndFollowKeepsItsOffset()
    {
        Scene.Open();
        Scene.Run(Scene.Start.Concat(Scene.Strokes("P1", 5)).ToArray());
        Vector3 p1 = Scene.Body(1), p2 = Scene.Body(2);
        Vector3 main = Scene.Find("MainCamera").transform.position, follow = Scene.Find("FollowCamera").transform.position;
        float gap = p1.z - p2.z;
        Assert.True(gap > 5);
        // p1.z - gap / 2 is the midpoint between the players, and the main camera must sit there
        // plus its offset's z, within 0.001.
        Assert.InRange(main.z - (p1.z - gap / 2 + Scene.Find("MainCamera").GetComponent<CameraScript>().offset.z), -0.001f, 0.001f);
        Assert.InRange(follow.x - p1.x, -0.05f, 0.05f);
        Assert.InRange(follow.z - (p1.z - 10), -0.2f, 0.2f);
        Assert.True(follow.y - p1.y > 7, "the follow camera lifts off the ground");

        // An offset set in the inspector instead of grabbed: x stays fixed, moved once by its x.
        Scene.Open();
        float x = Scene.Find("MainCamera").transform.position.x;
        Scene.Run("set MainCamera CameraScript grabOffsetAtStart false", "set MainCamera CameraScript offset 2,12,-20", "run 20");
        // This is exact equality: after 20 runs the camera has moved in x by exactly the offset's
        // 2.
        Assert.Equal(x + 2, Scene.Find("MainCamera").transform.position.x);
    }

    [Fact]
    public void Player2AI_LiftsPlayer2OnlyWhileControlIsOn()
    {
        Scene.Open();
        Scene.Run("set GameplayManager GameplayManager AI true", "key Space down", "run 1", "key Space up", "run 100");
        Transform root = Scene.Find("P2").transform;
        float y = root.position.y, bodyY = Scene.Body(2).y;
        Scene.Run("run 50");
        // During the next 50 runs the root does not rise at all.
        Assert.Equal(y, root.position.y);
        Scene.Run("run 110");
        y = root.position.y;
        Scene.Run("run 50");
        // After 110 more runs it rises by 0.25 over 50 runs, which is 0.005 per run.
        Assert.InRange(root.position.y - y, 0.249f, 0.251f);
        Assert.True(Math.Abs(bodyY - Scene.Body(2).y) < 0.2f, "the body stays on the ground");
    }

    [Fact]
    public void Music_PlaysOneSongOfTheList()
    {
        Scene.Open();
        Assert.Matches("music BlankSong[12] playing", Scene.Run("run 1"));
    }

    [Fact]
    public void SlideSound_VolumeFollowsSpeed()
    {
        Scene.Open();
        Scene.Run(Scene.Start.Concat(Scene.Strokes("P1", 4)).Concat(new[] { "run 100" }).ToArray());
        float volume = Scene.Find("P1Body").GetComponent<AudioSource>().volume;
        Assert.True(volume > 0.05f);
        // Volume tracks speed / 20, so a speed of 4 should give a volume near 0.2.
        Assert.True(Math.Abs(Scene.Speed(1) / 20 - volume) < 0.02f);
        Assert.True(Scene.Find("P2Body").GetComponent<AudioSource>().volume < volume / 2);
    }

    [Fact]
    public void SnowSpray_EmitsEveryFrameWhileMoving()
    {
        Scene.Open();
        Scene.Run(Scene.Start.Concat(Scene.Strokes("P1", 2)).ToArray());
        ParticleSystem spray = Scene.Find("P1Spray").GetComponent<ParticleSystem>();
        int emitted = spray.emitted;
        Scene.Run(Scene.Strokes("P1", 1));
        // One stroke is 30 runs, so 300 more particles means 10 per run.
        Assert.Equal(emitted + 300, spray.emitted);
    }
}
