using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: builds the game's scene as the scene file would hold it, reads typed
/// input, runs frames and prints the screen.
/// </summary>
public static class Program
{
    public const string sceneName = "Main";
    const int terrainLayer = 0, playerLayer = 8, ignoreRaycastLayer = 2;

    static GameObject[] roots, bodies;
    static GameObject mainCamera, followCamera, music;
    static GameplayManager manager;
    public static int frame;
    public static TextWriter screen = Console.Out;

    public static void Main(string[] args)
    {
        Open(args.Contains("--edit"));
        string line;
        while ((line = Console.ReadLine()) != null)
            Execute(line);
    }

    /// <summary>Opens the scene; in edit mode it holds the world's first rows of chunks.</summary>
    public static void Open(bool edit)
    {
        Application.isPlaying = !edit;
        frame = 0;
        SceneManager.Register(sceneName, BuildScene);
        SceneManager.Open(sceneName);
        if (edit)
            GameObject.Find("World").GetComponent<WorldGenerator>().updatePlayerPos(bodies[0].transform.position);
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = localPosition;
        o.transform.localRotation = Quaternion.identity;
        return o;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Make(name, parent, Vector3.zero).AddComponent<T>();
    }

    static void BuildScene()
    {
        // The slope: tilted down along +z, one chunk ten units wide.
        GameObject world = new GameObject("World");
        world.transform.rotation = Quaternion.Euler(new Vector3(15, 0, 0));
        world.transform.localScale = Vector3.one * 10;
        world.AddComponent<WorldGenerator>();

        roots = new GameObject[2];
        bodies = new GameObject[2];
        for (int id = 0; id < 2; id++)
            BuildPlayer(id, world.transform.TransformPoint(new Vector3(id == 0 ? -0.5f : 0.5f, 0.2f, 0.5f)));

        mainCamera = Make("MainCamera", null, bodies[0].transform.position + new Vector3(5, 12, -20));
        CameraScript cameraScript = mainCamera.AddComponent<CameraScript>();
        cameraScript.player1 = bodies[0];
        cameraScript.player2 = bodies[1];
        followCamera = Make("FollowCamera", null, bodies[0].transform.position + new Vector3(0, 6, -10));
        followCamera.AddComponent<CameraFollow>().objectToFollow = bodies[0].transform;

        // Off either side of the track, and behind the camera for a player who falls behind.
        GameObject[] killBoxes = {
            KillBox("KillBoxLeft", world.transform, new Vector3(-2.75f, 0, 50), new Vector3(1.5f, 2, 100)),
            KillBox("KillBoxRight", world.transform, new Vector3(2.75f, 0, 50), new Vector3(1.5f, 2, 100)),
            KillBox("KillBoxBehind", mainCamera.transform, new Vector3(0, 0, -240), new Vector3(100, 400, 500)) };

        Image title = Add<Image>("TitleUI");
        Text subTitle = Add<Text>("SubTitleUI");
        subTitle.text = "Press Space";
        Text timer = Add<Text>("TimerUI");
        Text center = Add<Text>("CenterUI");
        center.gameObject.SetActive(false);
        Text subCenter = Add<Text>("SubCenterUI");
        subCenter.text = "Press Space to play again";
        subCenter.color = new Color(0, 0, 0, 0);

        ParticleSystem titleParticle = Add<ParticleSystem>("TitleParticle");
        titleParticle.emissionRate = 30;

        AudioSource musicSource = Add<AudioSource>("Music");
        music = musicSource.gameObject;
        music.AddComponent<BGM>().backgroundSongs = new[] { new AudioClip { name = "BlankSong1" }, new AudioClip { name = "BlankSong2" } };

        manager = Add<GameplayManager>("GameplayManager");
        manager.titleUI = title.gameObject;
        manager.subTitleUIText = subTitle;
        manager.TimerUI = timer.gameObject;
        manager.CenterUI = center.gameObject;
        manager.SubCenterUIText = subCenter;
        manager.titleParticle = titleParticle;
        manager.grabStartPosAtStart = true;
        manager.P1SnowflakesUI = Snowflakes("P1");
        manager.P2SnowflakesUI = Snowflakes("P2");
        manager.killBoxObj = killBoxes;
        manager.cameraObj = mainCamera;
    }

    static void BuildPlayer(int id, Vector3 position)
    {
        string name = "P" + (id + 1);
        GameObject root = Make(name, null, position);
        root.transform.eulerAngles = new Vector3(-90, 180, 0);
        RagdollTest ragdoll = root.AddComponent<RagdollTest>();

        // The body lies on its back: up is the heading, forward points out of the ground, and the
        // player's right is its local -x.
        GameObject body = Make(name + "Body", root.transform, Vector3.zero);
        body.tag = "Player";
        body.layer = playerLayer;
        body.AddComponent<Rigidbody>().mass = 10;
        body.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.6f, 0.4f);
        StickToGround stick = body.AddComponent<StickToGround>();
        stick.terrainLayers = 1 << terrainLayer;
        stick.offsetOfGround = 0.3f;
        stick.steepness = 30;
        FrictionPoint friction = body.AddComponent<FrictionPoint>();
        friction.localPoint = new Vector3(0, -0.6f, 0);
        friction.baseFriction = 0.02f;
        friction.snowFriction = 0.03f;
        friction.iceFriction = 0.005f;
        body.AddComponent<AudioSource>().volume = 0;
        body.AddComponent<SlideSound>().volumeVariable = 20;
        body.AddComponent<SnowSweepScript>().snowSweepP = Add<ParticleSystem>(name + "Spray", body.transform);
        body.AddComponent<PassPosition>();

        ragdoll.PlayerId = id;
        ragdoll.body = body.transform;
        ragdoll.terrainLayers = 1 << terrainLayer;
        ragdoll.bodySamplePoints = new List<Vector3> { new Vector3(0, 0.6f, 0), new Vector3(0, -0.6f, 0) };
        ragdoll.frictionReductionOnDistance = 0.5f;
        ragdoll.snowValues = new RagdollTest.biomePhysicsValues();
        ragdoll.iceValues = new RagdollTest.biomePhysicsValues { ArmsFriction = 10, DriftReduction = 0.5f, AngularDrag = 0.98f };
        ragdoll.leftShoulder = new Vector3(0.3f, 0.5f, 0);
        ragdoll.rightShoulder = new Vector3(-0.3f, 0.5f, 0);
        ragdoll.leftArmJoints = Arm(name + "Left", body.transform, ragdoll.leftShoulder, 1);
        ragdoll.RightArmJoints = Arm(name + "Right", body.transform, ragdoll.rightShoulder, -1);
        ragdoll.leftArmPushingJoints = new List<Transform> { ragdoll.leftArmJoints[1] };
        ragdoll.rightArmPushingJoints = new List<Transform> { ragdoll.RightArmJoints[1] };

        if (id == 1)
        {
            Player2AI ai = root.AddComponent<Player2AI>();
            ai.AIDifficulty = 1;
            ai.enabled = false;
        }
        roots[id] = root;
        bodies[id] = body;
    }

    static List<Transform> Arm(string name, Transform body, Vector3 shoulder, float side)
    {
        return new List<Transform> {
            Make(name + "Arm1", body, shoulder + new Vector3(0.3f * side, 0, 0)).transform,
            Make(name + "Arm2", body, shoulder + new Vector3(0.6f * side, 0, 0)).transform };
    }

    static GameObject KillBox(string name, Transform parent, Vector3 localPosition, Vector3 size)
    {
        GameObject box = Make(name, parent, localPosition);
        box.layer = ignoreRaycastLayer;
        box.AddComponent<KillBoxScript>();
        BoxCollider collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = true;
        return box;
    }

    static GameObject[] Snowflakes(string player)
    {
        GameObject[] flakes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            flakes[i] = Make(player + "Snowflake" + (i + 1), null, new Vector3(player == "P1" ? -300 + 40 * i : 300 - 40 * i, 200, 0));
            flakes[i].AddComponent<SpriteRenderer>();
            flakes[i].AddComponent<Snowflake>().thisParticle = Add<ParticleSystem>(player + "SnowflakeBurst" + (i + 1));
            flakes[i].SetActive(false);
        }
        return flakes;
    }

    /// <summary>Takes one typed line: key, axis, set or run.</summary>
    public static void Execute(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            if (words[0] == "key" && words.Length >= 3)
                Input.SetKey(string.Join(" ", words, 1, words.Length - 2), words[words.Length - 1] == "down");
            else if (words[0] == "axis" && words.Length == 3)
                Input.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
            else if (words[0] == "set" && words.Length == 5)
                Set(words[1], words[2], words[3], words[4]);
            else if (words[0] == "run" && words.Length == 2)
            {
                for (int i = int.Parse(words[1]); i > 0; i--, frame++)
                    EngineLoop.Frame();
                PrintScreen();
            }
            else
                screen.WriteLine("? key NAME down|up, axis NAME VALUE, set OBJECT COMPONENT FIELD VALUE, run N");
        }
        catch (Exception e)
        {
            screen.WriteLine("? " + e.Message);
        }
    }

    static void Set(string objectName, string componentName, string fieldName, string value)
    {
        GameObject target = EngineLoop.Objects.FirstOrDefault(o => o.name == objectName);
        if (target == null)
            throw new ArgumentException("no object " + objectName);
        Component component = target.GetComponentsInChildren<Component>().FirstOrDefault(c => c.gameObject == target && c.GetType().Name == componentName);
        if (component == null)
            throw new ArgumentException("no " + componentName + " on " + objectName);
        FieldInfo field = component.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        if (field == null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
            throw new ArgumentException("no field " + fieldName + " on " + componentName);
        if (field.FieldType == typeof(Vector3))
        {
            float[] v = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            field.SetValue(component, new Vector3(v[0], v[1], v[2]));
        }
        else
            field.SetValue(component, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
    }

    static string F(float f) { return f.ToString("F2", CultureInfo.InvariantCulture); }

    static void PrintScreen()
    {
        if (!Application.isPlaying)
        {
            PrintChunks();
            return;
        }
        screen.WriteLine("frame " + frame);
        screen.WriteLine("title alpha " + F(manager.titleUI.GetComponent<Image>().color.a) + "  timer \"" + manager.TimerUI.GetComponent<Text>().text + "\"");
        if (manager.CenterUI.activeSelf)
            screen.WriteLine("center \"" + manager.CenterUI.GetComponent<Text>().text + "\" alpha " + F(manager.CenterUI.GetComponent<Text>().color.a));
        ChunkManager chunks = GameObject.Find("World").GetComponent<WorldGenerator>().chunkManager;
        for (int id = 0; id < 2; id++)
        {
            GameObject[] flakes = id == 0 ? manager.P1SnowflakesUI : manager.P2SnowflakesUI;
            Rigidbody body = bodies[id].GetComponent<Rigidbody>();
            Color ground = chunks.getBiomeAt(body.position);
            screen.WriteLine("P" + (id + 1) + " snowflakes [" + string.Join(" ", flakes.Where(f => f.activeSelf).Select(f => F(f.GetComponent<SpriteRenderer>().color.a))) + "]"
                + "  body " + body.position + " speed " + F(body.velocity.magnitude) + " ground snow " + F(ground.r) + " ice " + F(ground.a)
                + "  root " + roots[id].transform.position + "  volume " + F(bodies[id].GetComponent<AudioSource>().volume)
                + "  spray " + bodies[id].GetComponent<SnowSweepScript>().snowSweepP.emitted);
        }
        screen.WriteLine("camera " + mainCamera.transform.position + "  follow " + followCamera.transform.position);
        List<Vector2> loaded = EngineLoop.Objects.Select(o => o.GetComponent<ChunkSaver>()).Where(s => s != null).Select(s => s.chunk.chunkPos).ToList();
        screen.WriteLine("chunks " + loaded.Count + " rows " + loaded.Select(p => p.y).Distinct().Count());
        AudioSource song = music.GetComponent<AudioSource>();
        screen.WriteLine("music " + (song.clip == null ? "none" : song.clip.name) + (song.isPlaying ? " playing" : " stopped"));
    }

    static void PrintChunks()
    {
        foreach (ChunkSaver saver in EngineLoop.Objects.Select(o => o.GetComponent<ChunkSaver>()).Where(s => s != null))
        {
            Vector3[] vertices = saver.chunk.mesh.vertices;
            screen.WriteLine(saver.gameObject.name + " " + saver.chunk.getState() + " heights "
                + (vertices.Length == 0 ? "-" : vertices.Min(v => v.y).ToString("F3", CultureInfo.InvariantCulture) + ".." + vertices.Max(v => v.y).ToString("F3", CultureInfo.InvariantCulture)));
        }
        string directory = Application.dataPath + "\\World\\";
        screen.WriteLine("packs " + string.Join(" ", Directory.GetFiles(directory).Select(Path.GetFileName).OrderBy(f => f)));
    }
}
