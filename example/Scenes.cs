/*
 * Builds every scene in code and registers each builder with EngineHost by name, along with the
 * objects meant to persist across loads. Register makes the art first, then creates the pellet,
 * safe-node and fling-node prefabs and one player-shape prefab per PlayerShapes value; Paths later
 * hands the first three to each new PathManager. The level builders share one pattern. Level
 * creates the LevelManager and Paths creates the PathManager and a Map. Nodes go on a 4-unit grid,
 * are linked in pairs, and objects are placed beside them. Walls closes each unlinked side, and
 * Player comes last, at the start node. Gui builds its pause room into whatever PathManager.Inst
 * is current when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Rig;
using Dir = PathManager.PathDirections;
using NodeType = PathController.PathNodeTypes;

/// <summary>
/// The scenes as builders, in the plainest layouts that bring every job within a player's reach.
/// Nodes stand 4 units apart; x grows to the right, z upward.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These are set once, in Register's Build callback, and read by Paths for every later scene;
    /// they are null until then.
    /// </summary>
    static GameObject pelletPrefab, safeNodePrefab, flingNodePrefab;

    public static void Register()
    {
        MakeArt();
        EngineHost.Build(() =>
        {
            // Pellet(), SafeNodeIcon() and FlingNodeIcon() build live objects, and
            // EngineHost.Prefab is handed each one.
            pelletPrefab = EngineHost.Prefab(Pellet());
            safeNodePrefab = EngineHost.Prefab(SafeNodeIcon(Obj("SafeNodePrefab")).gameObject);
            flingNodePrefab = EngineHost.Prefab(FlingNodeIcon());
            foreach (PlayerManager.PlayerShapes s in System.Enum.GetValues(typeof(PlayerManager.PlayerShapes)))
                EngineHost.RegisterResource("PlayerShapes/Player" + s, EngineHost.Prefab(Shape(s).gameObject));
        });
        EngineHost.RegisterScene("Shell", Shell);
        EngineHost.RegisterScene("GUI", Gui);
        // This registers 64 scenes, "World1_Level1" through "World8_Level8", all built by Standard
        // with only the world and level numbers changing.
        for (int w = 1; w <= 8; w++)
            for (int l = 1; l <= 8; l++)
            {
                // Fresh copies are needed because a for loop shares one w and one l across
                // iterations; capturing those directly would make every lambda see the final
                // values (9 and 9).
                int world = w, level = l;
                EngineHost.RegisterScene("World" + w + "_Level" + l, () => Standard(world, level));
            }
        EngineHost.RegisterScene("Tutorial", Tutorial);
        EngineHost.RegisterScene("Boss", Boss);
        EngineHost.RegisterScene("Survival", Survival);
    }

    /// <summary>
    /// What outlives scene loads: GameManager, LoadingManager with its screens and buttons, and the
    /// MasterAudio object.
    /// </summary>
    public static void Persistent()
    {
        EngineHost.Build(() =>
        {
            Add<GameManager>(Obj("GameManager"));
            var loading = Add<LoadingManager>(Obj("LoadingManager"));
            Add<Animator>(loading.gameObject);
            // With count 1, each empty field of the LoadingManager gets one child; the loading
            // screen, the death screen and the launch button then start hidden.
            Fill(loading, 1);
            loading.LoadingScreenObject.SetActive(false);
            loading.DeathScreenObject.SetActive(false);
            loading.LaunchButton.SetActive(false);
            loading.GameAudioSnapshots = new[] { new AudioMixerSnapshot { name = "Shell" }, new AudioMixerSnapshot { name = "Level" } };
            var audio = Obj("MasterAudio");
            Add<DarkTonic.MasterAudio.MasterAudio>(audio);
            Object.DontDestroyOnLoad(audio);
        });
    }

    // ---------------------------------------------------------------- prefabs and parts

    static GameObject Pellet()
    {
        // The pellet's trigger box is 0.5 units on a side.
        var p = Box(Add<PelletController>(Obj("Pellet")), 0.5f);
        Add<Animation>(p.gameObject);
        p.CollectAnimation = new AnimationClip { name = "Pellet_Collect" };
        return Fill(p, 1).gameObject;
    }

    static SafeNode SafeNodeIcon(GameObject g)
    {
        Add<Animator>(g);
        return Fill(Add<SafeNode>(g), 1);
    }

    static GameObject FlingNodeIcon()
    {
        var g = Obj("FlingNodePrefab");
        Add<Animator>(g);
        var f = Box(Add<FlingNode>(g), 2f);
        f.RotationAngle = 0;
        f.RotationSpeed = 0.45f;
        // The pointer is set by hand because Fill never fills Transform fields.
        f.PointerObject = Child("Pointer", g.transform).transform;
        return Fill(f, 3).gameObject;
    }

    public static PlayerShape Shape(PlayerManager.PlayerShapes s)
    {
        var ps = Add<PlayerShape>(Obj("Player" + s));
        ps.Shape = s;
        return Fill(ps, 1);
    }

    /// <summary>
    /// Map is a per-scene registry of nodes by name. Node records each node in Nodes, where a
    /// repeated name overwrites the earlier entry. Unless register is false, Node also appends the
    /// node to Paths.PathList, the list Status indexes with currentPathNodeId.
    /// </summary>
    class Map
    {
        public PathManager Paths;
        public readonly Dictionary<string, PathController> Nodes = new Dictionary<string, PathController>();
        public PathController this[string name] => Nodes[name];

        public PathController Node(string name, float x, float z, NodeType type = NodeType.Intersection, string tag = null, bool pellet = true, Transform parent = null, bool register = true)
        {
            var g = Obj(name, parent, x, z, tag);
            Add<PathObject>(g);
            var pc = Add<PathController>(g);
            pc.NodeType = type;
            // Every node type except FlowThru is marked as an intersection.
            pc.IsIntersection = type != NodeType.FlowThru;
            pc.SpawnPellet = pellet;
            Nodes[name] = pc;
            // Nodes built with register false (the pause room, the sections and the boss landing)
            // stay out of PathList.
            if (register) Paths.PathList.Add(pc);
            return pc;
        }

        /// <summary>
        /// Link sets both directions: Link(S, Dir.Up, A) gives S.UpNode = A and A.DownNode = S.
        /// Links assigned by hand elsewhere (W1, T2) are one-way.
        /// </summary>
        public static void Link(PathController a, Dir dir, PathController b)
        {
            switch (dir)
            {
                case Dir.Up: a.UpNode = b; b.DownNode = a; break;
                case Dir.Down: a.DownNode = b; b.UpNode = a; break;
                case Dir.Left: a.LeftNode = b; b.RightNode = a; break;
                case Dir.Right: a.RightNode = b; b.LeftNode = a; break;
            }
        }
    }

    /// <summary>
    /// Walls around an area: a wall piece halfway to the next grid point on every side of a node
    /// that leads to no node, so a move there knocks the player back; two nodes side by side share
    /// one. The sides in open are left as they are (a fling's flight, the exit walk, a hole, a
    /// section's ends).
    /// </summary>
    static void Walls(IEnumerable<PathController> nodes, params (PathController node, Dir side)[] open)
    {
        // These are unit offsets; multiplied by 2 they put a wall halfway to the next grid point 4
        // units away.
        var sides = new Dictionary<Dir, Vector3> { [Dir.Up] = Vector3.forward, [Dir.Down] = -Vector3.forward, [Dir.Left] = -Vector3.right, [Dir.Right] = Vector3.right };
        var built = new HashSet<Vector3>();
        foreach (var n in nodes.ToList())
        {
            // NextNode and PreviousNode count as links too, so a flow-through lane also leaves its
            // side open.
            var ways = new[] { n.UpNode, n.DownNode, n.LeftNode, n.RightNode, n.NextNode, n.PreviousNode }
                .Where(w => w != null).Select(w => w.transform.position - n.transform.position).ToList();
            foreach (var side in sides)
            {
                Vector3 at = n.transform.position + side.Value * 2;
                // A side is open when some link points within about 45 degrees of it, with the dot
                // product above 0.7 times the link's length. For a node at (0,0) linked to (4,0),
                // the Right side gives 4 > 2.8, so no wall goes there, while Up gives 0 and gets a
                // wall. When built.Add fails, a neighbour already put a wall at that point, so the
                // shared wall is not built twice.
                if (open.Contains((n, side.Key)) || ways.Any(w => w.x * side.Value.x + w.z * side.Value.z > 0.7f * w.magnitude) || !built.Add(at)) continue;
                // Each wall is 1 unit thick across its side and 3 units long, so an Up wall
                // measures 3 by 1. It is parented like the node, so a section's walls are hidden
                // along with its section.
                SolidWall(n.name + "Wall" + side.Key, n.transform.parent, at.x, at.z, side.Value.x != 0 ? 1 : 3, side.Value.z != 0 ? 1 : 3);
            }
        }
    }

    static LevelManager Level(LevelManager.LevelTypes type, int world, int level)
    {
        var g = Obj("LevelManager");
        var lm = Add<LevelManager>(g);
        lm.LevelType = type;
        // The world number is cast straight to LevelWorlds; the Shell passes 0.
        lm.LevelWorldId = (LevelManager.LevelWorlds)world;
        lm.LevelId = level;
        // Each manager gets its own lists over the shared materials and colours; ColorMaterial
        // starts at Colors[0].
        lm.LevelFXColors = FxColors.ToList();
        lm.AllColorMaterials = Colors.ToList();
        lm.EnemyRingMaterials = RingColors.ToList();
        lm.LevelColorNames = ColorNames;
        lm.ColorMaterial = Colors[0];
        lm.PlayerTemp = Child("PlayerTemp", g.transform);
        // The map camera stands 30 units above the origin.
        lm.LevelMapCamera = Add<Camera>(Obj("MapCamera", null, 0, 0, null, 30));
        lm.LevelCinematics = Cinematic(g.transform);
        lm.FullGameBarrier = Child("FullGameBarrier", g.transform);
        return lm;
    }

    static Map Paths()
    {
        var pm = Add<PathManager>(Obj("PathManager"));
        pm.PelletPrefab = pelletPrefab;
        pm.SafeNodePrefab = safeNodePrefab;
        pm.FlingNodePrefab = flingNodePrefab;
        return new Map { Paths = pm };
    }

    static PlayerManager Player(PathController start, int colorId)
    {
        // The camera sits 6 units below the start node in z and 12 units up.
        var cam = Obj("Main Camera", null, start.transform.position.x, start.transform.position.z - 6, "MainCamera", 12);
        Add<Camera>(cam);
        Add<Animator>(cam);
        var g = Obj("Player", null, start.transform.position.x, start.transform.position.z);
        Add<Animator>(g);
        Add<AudioSource>(g).volume = 0.8f;
        Add<Rigidbody>(g).drag = 10;
        var pm = Add<PlayerManager>(g);
        pm.MoveSpeed = 4;
        pm.PlayerCamera = Add<CameraController>(cam);
        // Unlike most boxes here, the player's collision box is solid, not a trigger.
        Box(Child("PlayerCollision", g.transform), 0.8f, false, "PlayerCollision");
        pm.ObjectToSpin = Child("Spin", g.transform);
        Add<ObjectSpin>(pm.ObjectToSpin).enabled = false;
        pm.playerShape = Shape(PlayerManager.PlayerShapes.Cube);
        // The shape hangs under the Spin object, so turning that object turns the shape.
        pm.playerShape.transform.SetParent(pm.ObjectToSpin.transform, false);
        pm.PlayerBaseColors = new[] { Color.white, Color.grey };
        // Fill runs after the fields set above, so only the ones still empty get children;
        // playerRigidBody is skipped, so Fill gives it no child.
        Fill(pm, 1, "playerRigidBody");
        // colorId indexes Colors, so it must be in 0..12.
        Add<PlayerWallDetector>(Child("WallDetector", g.transform)).MaterialToChangeTo = Colors[colorId];
        return pm;
    }

    static ElevatorController Landing(PathController start)
    {
        // The elevator has no trigger of its own; its Landing child carries the 1-unit trigger,
        // names the start node and sets PlayerMove.
        var e = Elevator("LandingElevator", null, start.transform.position.x, start.transform.position.z, false);
        var land = Box(Add<ElevatorLanding>(Obj("Landing", e.transform, start.transform.position.x, start.transform.position.z)), 1f);
        land.SetPathObject = start;
        land.PlayerMove = true;
        return e;
    }

    static EnemyController Enemy(string name, Transform parent, float x, float z, int color, Enemy.EnemyTypes type = global::Enemy.EnemyTypes.Sliding)
    {
        // Every enemy is tagged "Enemy" and has a 0.8-unit trigger box; material cycling is off
        // unless a caller turns it on, as the patrol does.
        var g = Obj(name, parent, x, z, "Enemy");
        Add<Animator>(g);
        var e = Box(Add<EnemyController>(g), 0.8f);
        e.Type = type;
        e.ObjectColor = color;
        e.isActive = true;
        e.DoCycleMaterial = false;
        e.EnemyMesh = Child("Mesh", g.transform);
        Mesh(e.EnemyMesh);
        e.TrailObject = Add<TrailRenderer>(Child("Trail", g.transform));
        return e;
    }

    // ---------------------------------------------------------------- World{w}_Level{l}

    /// <summary>
    /// A standard level with each level object. The spine runs up from the start S to the end star
    /// at X; side branches hold the objects (see the README's map).
    /// </summary>
    static void Standard(int world, int level)
    {
        // The colour id is the world minus one, so World1 uses 0 ("Red") and World8 uses 7
        // ("Pink").
        int color = world - 1;
        var lm = Level(LevelManager.LevelTypes.Standard, world, level);
        var m = Paths();
        var S = m.Node("S", 0, 0, NodeType.SafeNode, "StartMaze");
        S.SafeNodeActive = true;
        S.SafeNodeColor = color;
        m.Paths.PathStartNode = S;
        // The spine runs up x = 0 from z = 0 to z = 36. X and XE spawn no pellets and carry the
        // "EndMaze" and "ExitMaze" tags.
        var A = m.Node("A", 0, 4); var B = m.Node("B", 0, 8); var C = m.Node("C", 0, 12, NodeType.Checkpoint);
        var D = m.Node("D", 0, 16); var E = m.Node("E", 0, 20); var F = m.Node("F", 0, 24); var G = m.Node("G", 0, 28);
        var H = m.Node("H", 0, 32); var X = m.Node("X", 0, 36, NodeType.Intersection, "EndMaze", false);
        var XE = m.Node("XE", 0, 40, NodeType.Intersection, "ExitMaze", false);
        Map.Link(S, Dir.Up, A); Map.Link(A, Dir.Up, B); Map.Link(B, Dir.Up, C); Map.Link(C, Dir.Up, D); Map.Link(D, Dir.Up, E);
        Map.Link(E, Dir.Up, F); Map.Link(F, Dir.Up, G); Map.Link(G, Dir.Up, H); Map.Link(H, Dir.Up, X);
        foreach (var n in new[] { A, B, C, D, E, F, G, H, X }) n.BackDirection = Dir.Down;
        A.PathSpeedChange[0] = true;
        A.PathSpeeds[0] = 2f;
        H.PathSpeedChange[1] = true;
        H.PathSpeeds[1] = 3f;
        C.SafeNodeActive = true;
        C.SafeNodeColor = color;
        E.IsLocked = true;

        // S: a FlowThru lane to the right; W1 carries on to W2, and moving back from W2 carries
        // on through W1 to S.
        var W1 = m.Node("W1", 4, 0, NodeType.FlowThru);
        var W2 = m.Node("W2", 8, 0);
        // Only S and W2 point at W1 through their side links; W1 itself has just NextNode and
        // PreviousNode.
        S.RightNode = W1; W2.LeftNode = W1;
        W1.NextNode = W2; W1.PreviousNode = S;
        W2.BackDirection = Dir.Left;

        // A: paint to the right, the permanent-aura ball to the left.
        var PB = m.Node("PB", 4, 4); Map.Link(A, Dir.Right, PB);
        var PA = m.Node("PA", -4, 4); Map.Link(A, Dir.Left, PA);
        Paintball("Paintball", 4, 4, color, false);
        // The permanent aura uses the next world's colour, wrapping at 8: World8 (7) gives 0.
        Paintball("PermAuraBall", -4, 4, (color + 1) % 8, true);

        // B: a standing enemy in the world colour to the right; to the left a patrol in blue that
        // swaps to yellow every second.
        var ER = m.Node("ER", 4, 8); Map.Link(B, Dir.Right, ER);
        var EB = m.Node("EB", -4, 8); Map.Link(B, Dir.Left, EB);
        Enemy("EnemyStanding", null, 4, 8, color);
        // Colour 5 is "Blue" and Colors[2] is "Yellow"; the patrol goes back and forth between x =
        // -8 and x = -4 on z = 8.
        var patrol = Enemy("EnemyPatrol", null, -8, 8, 5);
        patrol.PathList = new List<Transform> { Obj("PatrolA", patrol.transform.parent, -8, 8).transform, Obj("PatrolB", null, -4, 8).transform };
        patrol.PathType = global::Enemy.EnemyPathOrder.PingPongLoop;
        patrol.DoCycleMaterial = true;
        patrol.AlternateMaterial = Colors[2];

        // C: checkpoint; the hunter waits two nodes to the left; a fling pair to the right.
        var HN = m.Node("HN", -4, 12); Map.Link(C, Dir.Left, HN);
        var HN2 = m.Node("HN2", -8, 12); Map.Link(HN, Dir.Left, HN2);
        var section = Add<LevelSection>(Obj("HunterSection"));
        section.HunterSpawnNode = HN2;
        // S and C share one section, whose HunterSpawnNode is HN2, the node the hunter also starts
        // on.
        S.CheckpointSection = C.CheckpointSection = section;
        var hunter = Add<EnemyHunter>(Obj("Hunter", null, -8, 12));
        hunter.StartNode = HN2;
        hunter.ViewRadius = 5;
        hunter.EnemySpeed = 1.5f;
        hunter.ViewCollider = Add<CapsuleCollider>(hunter.gameObject);
        hunter.ViewCollider.isTrigger = true;
        var grab = Box(Add<WaveController>(Child("Grab", hunter.transform)), 0.6f);
        grab.MoveSpeed = 0;
        var FL = m.Node("FL", 4, 12, NodeType.Fling); Map.Link(C, Dir.Right, FL);
        // FL2 at x = 16 has no link from FL, so only a fling flight reaches it; Walls leaves FL's
        // Right and Up sides and FL2's Left side open for that flight.
        var FL2 = m.Node("FL2", 16, 12, NodeType.Fling);
        var FB = m.Node("FB", 16, 8); Map.Link(FL2, Dir.Down, FB);
        foreach (var f in new[] { FL, FL2 })
        {
            f.SafeNodeActive = true;
            f.SafeNodeColor = color;
            f.FlingPower = 60;
            f.SpawnPellet = false;
            // Locked: the player leaves a fling node by its links or by the launch.
            f.IsLocked = true;
        }
        // FL's pointer swings from Right to Down and back to Up at 45 degrees a second, so a launch
        // at once lands on FL2 and one 5 s later flies off up-right; FL2's pointer stays on Left.
        FL.FlingDirection = Dir.Right;
        FL2.FlingDirection = Dir.Left;
        FL2.FlingAngle = 0;

        // D: open to the right into a wall; a pillar to the left.
        SolidWall("Wall", null, 3, 16, 1, 4);
        SolidWall("WallLeft", null, -3, 16, 1, 4);

        // E: a falling tile under the locked node; a moving object and a rune beside it.
        var tile = Obj("FallingTile", null, 0, 20);
        Add<Animator>(tile);
        // The falling tile sits directly under the locked node E at (0, 20).
        var ground = Box(Add<GroundController>(tile), 1f);
        ground.Type = GroundController.GroundTypes.Falling;
        ground.GroundMesh = Mesh(tile);
        var mover = Add<MovingObject>(Obj("MovingObject", null, 8, 20));
        mover.BaseObject = Child("Base", mover.transform).transform;
        mover.BaseObject.localPosition = new Vector3(0, 1, 0);
        mover.MoveAtStart = true;
        // The mover's base sits 1 unit up and travels 2 units each way.
        mover.Distance1 = mover.Distance2 = 2;
        var rune = Add<RuneObject>(Obj("Rune", null, -8, 20));
        rune.Type = RuneObject.RuneTypes.Spinner;
        rune.RuneBase = Child("RuneBase", rune.transform).transform;
        rune.RuneRings = new[] { Child("Ring", rune.transform).transform };

        // F: a hole to the right (Fall trigger); a door in the world colour to the left.
        Box(Obj("Hole", null, 2.5f, 24, "Fall"), 1f);
        var FD = m.Node("FD", -4, 24); Map.Link(F, Dir.Left, FD);
        var door = Add<DoorController>(Obj("ColorDoor", null, -2, 24));
        Add<Animator>(door.gameObject);
        door.ObjectColor = color;
        // The door stands at x = -2 between F and FD, with one tagged box on each side of it, at
        // -1.3 and -2.7.
        Box(Obj("COL_Frontside", door.transform, -1.3f, 24, "ColorDoor"), 0.4f);
        Box(Obj("COL_Backside", door.transform, -2.7f, 24, "ColorDoor"), 0.4f);

        // G: a hidden trigger to the right opening the hidden node HP; a hint to the left.
        var HT = m.Node("HT", 4, 28); Map.Link(G, Dir.Right, HT);
        var HP = m.Node("HP", 8, 28); Map.Link(HT, Dir.Right, HP);
        var area = Add<HiddenArea>(Obj("HiddenArea", null, 8, 28));
        Add<Animator>(area.gameObject);
        // HP starts hidden. The second trigger, at HP, starts inactive and is listed in the first
        // trigger's ShowTriggers.
        area.isHidden = true;
        area.HiddenPathList.Add(HP);
        area.HideOtherObjects.Add(Obj("HiddenBlocker", area.transform, 8, 28));
        var trigger = Box(Add<HiddenTrigger>(Obj("HiddenTrigger", null, 4, 28)), 1f);
        trigger.HiddenAreaObject = area;
        trigger.HideAfterTriggered = true;
        var again = Box(Add<HiddenTrigger>(Obj("HiddenTriggerAgain", null, 8, 28)), 1f);
        again.HiddenAreaObject = area;
        again.HideAfterTriggered = true;
        again.gameObject.SetActive(false);
        trigger.ShowTriggers = new[] { again };
        var LH = m.Node("LH", -4, 28); Map.Link(G, Dir.Left, LH);
        // The hint's highlight base is moved 8 units along its local z.
        Fill(Box(Add<LevelHint>(Obj("Hint", null, -4, 28)), 1f), 1).HighlightBase.transform.localPosition = new Vector3(0, 0, 8);

        // H: a teleport pair to the right (T1 to T2, which carries on to T3); the ring, the laser
        // and the spawner's lane to the left.
        var T1 = m.Node("T1", 4, 32); Map.Link(H, Dir.Right, T1);
        // T2 has no link from T1 and is reached only by teleport. It flows on to T3, and T3 points
        // back down to T2, but T2 has no UpNode.
        var T2 = m.Node("T2", 12, 32, NodeType.FlowThru, null, false);
        var T3 = m.Node("T3", 12, 36);
        T2.NextNode = T3;
        T3.DownNode = T2;
        T3.BackDirection = Dir.Down;
        var tp1 = Elevator("Teleport1", null, 4, 32);
        var tp2 = Elevator("Teleport2", null, 12, 32);
        tp1.isTeleport = tp2.isTeleport = true;
        tp1.TeleportTo = tp2; tp2.TeleportTo = tp1;
        // Each teleport targets the other and is given its own node as PortalStartNode.
        tp1.PortalStartNode = T1; tp2.PortalStartNode = T2;
        var K = m.Node("K", -4, 32); Map.Link(H, Dir.Left, K);
        var K2 = m.Node("K2", -8, 32); Map.Link(K, Dir.Left, K2);
        var K3 = m.Node("K3", -12, 32); Map.Link(K2, Dir.Left, K3);
        var ring = Add<EnemyRing>(Obj("EnemyRing", null, -4, 32));
        Add<Animator>(ring.gameObject);
        ring.ObjectColor = color;
        ring.DelayEnd = true;
        ring.DelayTimeEnd = 0.5f;
        // The ring's touch box is on its pulse, which its defeat hides.
        var pulse = Box(Add<EnemyRingCollision>(Obj("RingCollision", ring.transform, -4, 32)), 0.6f);
        ring.MainFx = new[] { Add<ParticleSystem>(pulse.gameObject) };
        Fill(ring, 1, "ColliderObject");
        // The laser's touch box is on its beam across the lane, which its defeat hides; its own
        // box is the emitter's, behind the wall above the lane.
        var laser = Enemy("EnemyLaser", null, -8, 32, color, global::Enemy.EnemyTypes.Laser);
        // Moving the laser's own box 2.4 units up in z puts it at z = 34.4, beyond the wall that
        // Walls places at z = 34 above K2.
        laser.GetComponent<BoxCollider>().center = new Vector3(0, 0, 2.4f);
        laser.LaserList = new[] { Add<ParticleSystem>(Box(Obj("Laser", laser.transform, -8, 32), 0.8f, true, "Enemy").gameObject) };
        // The spawner sits above the lane at z = 40 with its own box disabled; its two marker
        // boxes span z = 40 down to z = 24, across K3 at z = 32. The spawned enemy starts
        // inactive, moves straight, and is handed to the spawner as its object.
        var spawner = Enemy("EnemySpawner", null, -12, 40, color, global::Enemy.EnemyTypes.Spawner);
        spawner.GetComponent<BoxCollider>().enabled = false;
        spawner.SpawnerBoxes = new[] { Obj("SpawnerStart", spawner.transform, -12, 40), Obj("SpawnerEnd", spawner.transform, -12, 24) };
        var spawned = Enemy("Spawned", spawner.transform, -12, 40, color, global::Enemy.EnemyTypes.Spawned);
        spawned.PathType = global::Enemy.EnemyPathOrder.Straight;
        spawned.EnemySpeed = 0.5f;
        spawned.isActive = false;
        spawner.SpawnedObject = spawned.gameObject;

        // X: the end star; XE: the exit elevator the exit cinematic walks the player to.
        var star = Fill(Box(Add<StarController>(Obj("EndStar", null, 0, 36)), 1f), 1);
        star.Type = StarController.StarTypes.EndStar;
        star.UltraStar.SetActive(false);
        var exit = Elevator("ExitElevator", null, 0, 40);
        exit.LoadIntoLevel = true;
        // The marker is a plain tagged object 4 units below S, not a node.
        Obj("EnterMarker", null, 0, -4, "EnterMaze");
        // XE is not linked to X; the open X Up and XE Down sides leave the walk between them
        // clear.
        Walls(m.Nodes.Values.Where(n => n != D), (FL, Dir.Right), (FL, Dir.Up), (FL2, Dir.Left), (F, Dir.Right), (X, Dir.Up), (XE, Dir.Down));
        Landing(S);
        // Player comes after Landing, so the player is created last, at S.
        Player(S, color);
    }

    static PaintballController Paintball(string name, float x, float z, int color, bool perma)
    {
        var g = Obj(name, null, x, z);
        Add<Animator>(g);
        var pb = Add<PaintballController>(g);
        pb.ObjectColor = color;
        pb.isPermaAura = perma;
        pb.MeshObject = Child("Mesh", g.transform);
        Mesh(pb.MeshObject);
        pb.PaintCollider = Box(Obj("Paint", g.transform, x, z, "Paintball"), 0.6f).GetComponent<Collider>();
        pb.ExplodeFx = Add<ParticleSystem>(Child("Explode", g.transform));
        return pb;
    }

    // ---------------------------------------------------------------- GUI

    /// <summary>
    /// Loaded over each level: the HUD, the pause menu and its pause room far to the right, the
    /// results screen and the tutorial text.
    /// </summary>
    static void Gui()
    {
        var pause = Add<GUIPause>(Obj("GUIPause"));
        // The pause room joins whatever PathManager.Inst exists when Gui builds; its nodes use
        // register false, so that scene's PathList is unchanged.
        var room = new Map { Paths = PathManager.Inst };
        var P0 = room.Node("PauseStart", 100, 0, NodeType.Intersection, null, false, null, false);
        var P1 = room.Node("PauseExit", 96, 0, NodeType.Intersection, null, false, null, false);
        var P2 = room.Node("PauseReturn", 104, 0, NodeType.Intersection, null, false, null, false);
        Map.Link(P0, Dir.Left, P1);
        Map.Link(P0, Dir.Right, P2);
        pause.StartNode = P0;
        pause.PathList = new[] { P0, P1, P2 };
        pause.ExitElevator = Elevator("PauseExitElevator", null, 96, 0);
        pause.ExitElevator.LoadIntoLevel = true;
        var back = Elevator("PauseReturnElevator", null, 104, 0);
        back.isTeleport = true;
        var ground = Obj("PauseGround", null, 100, 0);
        pause.Ground = Add<GroundController>(ground);
        pause.Ground.GroundMesh = Mesh(ground);
        Add<GroundTextureTile>(ground);
        pause.WallsToColorMatch = new[] { SolidWall("PauseWall", null, 100, 3, 8, 1) };
        // Walls closes the room's Up and Down sides, since the three nodes are linked only left
        // and right.
        Walls(room.Nodes.Values);
        // OptionsBase is skipped, so Fill gives it no child.
        Fill(pause, 2, "OptionsBase");

        var hudObject = Obj("HUD");
        var hud = Add<HudManager>(hudObject);
        hud.GUIPause = pause;
        hud.GUIHud = Fill(Add<GUIHud>(Child("GUIHud", hudObject.transform)), 3);
        hud.GUIHud.healthFillSpeed = 10;
        hud.DebugText = Add<Text>(Child("DebugText", hudObject.transform));
        var end = Add<GUIEndLevel>(Obj("GUIEndLevel"));
        Fill(end, 2);
        // Every panel of the results screen, and the screen object itself, starts hidden.
        foreach (var area in new[] { end.InfoArea, end.StarsArea, end.CompleteArea, end.TimeArea, end.DiscoverArea, end.TotalScoreArea, end.ButtonArea })
            area.SetActive(false);
        end.gameObject.SetActive(false);
        hud.GUIEndLevel = end;

        var tutorial = Fill(Add<GUITutorial>(Obj("GUITutorial")), 2);
        // The three lists pair by index: id 0 with sub id 1 and the first string, and so on.
        tutorial.TutorialIds = new List<int> { 0, 0, 0 };
        tutorial.TutorialSubIds = new List<int> { 1, 2, 3 };
        tutorial.TutorialStrings = new List<string> { "Use the arrow keys to move from node to node.", "Collect the pellets on the path.", "Take the paint, then touch the enemy." };
    }

    // ---------------------------------------------------------------- Shell

    /// <summary>
    /// The hub. From the start S0: up to the elevator into the saved level; right along the shop's
    /// walk-in triggers; left along world 1's level stars.
    /// </summary>
    static void Shell()
    {
        var lm = Level(LevelManager.LevelTypes.Shell, 0, 0);
        var m = Paths();
        // None of the Shell's nodes spawn pellets.
        var S0 = m.Node("S0", 0, 0, NodeType.Intersection, null, false);
        m.Paths.PathStartNode = S0;
        var EL = m.Node("EL", 0, 4, NodeType.Intersection, null, false);
        Map.Link(S0, Dir.Up, EL);
        var elevator = Elevator("LevelElevator", null, 0, 4);
        elevator.LoadIntoLevel = true;
        elevator.LoadCustomWorld = -1;

        var shop = Add<ShellShop>(Obj("ShellShop"));
        // Each tuple feeds one trigger, in order: Shop1 through Shop7 sit at x = 4 to 28, and each
        // trigger stands 2 units before its node, e.g. Shop1's trigger at x = 2.
        var actions = new (ShellActionTrigger.ShopActions action, bool on, PlayerManager.PlayerShapes shape, int cost)[]
        {
            (ShellActionTrigger.ShopActions.AddTime, true, 0, 10), (ShellActionTrigger.ShopActions.SubtractTime, false, 0, 0),
            (ShellActionTrigger.ShopActions.AddSpin, true, 0, 20), (ShellActionTrigger.ShopActions.AddColor, true, 0, 20),
            (ShellActionTrigger.ShopActions.ActivateRainbowAura, true, 0, 50),
            (ShellActionTrigger.ShopActions.PlayerShape, false, PlayerManager.PlayerShapes.Sphere, 30),
            (ShellActionTrigger.ShopActions.PlayerShape, false, PlayerManager.PlayerShapes.Cube, 0)
        };
        var last = S0;
        for (int i = 0; i < actions.Length; i++)
        {
            var node = m.Node("Shop" + (i + 1), 4 * (i + 1), 0, NodeType.Intersection, null, false);
            Map.Link(last, Dir.Right, node);
            last = node;
            // Walk-in: the trigger stands on the way to the node, where the player walks through.
            var t = Box(Add<ShellActionTrigger>(Obj("ShopTrigger" + (i + 1), shop.transform, 4 * (i + 1) - 2, 0)), 1f);
            (t.ShopActionType, t.ActivateAction, t.playerShape, t.CostAmount) = actions[i];
        }
        // Each of the two shape entries gets a cost text, an "Owned" child and a "Selected" image
        // under its own child.
        shop.PlayerShapes = new[] { PlayerManager.PlayerShapes.Cube, PlayerManager.PlayerShapes.Sphere }.Select(s =>
        {
            var entry = new ShellPlayerShape { Shape = s };
            var g = Child("Shape" + s, shop.transform);
            entry.CostText = Add<TMP_Text>(Child("Cost", g.transform));
            entry.OwnedParentObject = Child("Owned", g.transform);
            entry.SelectedImage = Add<Image>(Child("Selected", g.transform));
            return entry;
        }).ToArray();

        var select = Add<ShellLevelSelect>(Obj("World1Select"));
        select.LevelWorld = LevelManager.LevelWorlds.World1;
        select.WorldDoor = Child("WorldDoor", select.transform).transform;
        Add<Animator>(select.WorldDoor.gameObject);
        select.WorldDoorWall = Wall(Add<WallController>(Child("WorldDoorWall", select.transform)));
        // Level l's star sits at x = -4 * l, from -4 to -32, and is stored at index l - 1.
        select.LevelStars = new StarController[8];
        for (int l = 1; l <= 8; l++)
        {
            var node = m.Node("Star" + l, -4 * l, 0, NodeType.Intersection, null, false);
            Map.Link(l == 1 ? S0 : m["Star" + (l - 1)], Dir.Left, node);
            var star = Add<StarController>(Obj("LevelStar" + l, select.transform, -4 * l, 0));
            Add<Animator>(star.gameObject);
            star.Type = StarController.StarTypes.UiStar;
            star.UiStarId = l;
            star.TimeColors = new[] { Color.white, Color.yellow };
            select.LevelStars[l - 1] = Fill(Box(star, 1f), 1);
            star.UltraStar.SetActive(false);
        }
        // These names are skipped so Fill leaves the stars, door and wall set above untouched.
        // World2Select skips LevelStars as well, so it gets no stars.
        Fill(select, 8, "LevelStars", "WorldDoor", "WorldDoorWall");
        var select2 = Add<ShellLevelSelect>(Obj("World2Select", null, 0, 8));
        select2.LevelWorld = LevelManager.LevelWorlds.World2;
        select2.WorldDoor = Child("WorldDoor", select2.transform).transform;
        // Status reads "isDoorOpen" from this Animator to show world 2's door.
        Add<Animator>(select2.WorldDoor.gameObject);
        select2.WorldDoorWall = Wall(Add<WallController>(Child("WorldDoorWall", select2.transform)));
        Fill(select2, 8, "LevelStars", "WorldDoor", "WorldDoorWall");
        Walls(m.Nodes.Values);

        var manager = Add<ShellManager>(Obj("ShellManager"));
        manager.Shell_Shop = shop;
        var ground = Obj("ShellGround", null, 0, -4);
        manager.Ground = Add<GroundController>(ground);
        manager.Ground.GroundMesh = Mesh(ground);
        Add<GroundTextureTile>(ground);
        manager.Shell_Options = Fill(Add<ShellOptions>(Obj("Options")), 1);
        manager.Shell_PlayerStats = Fill(Add<ShellPlayerStats>(Obj("Stats")), 1);
        // The stats confirm menu and the overlay's help screen both start hidden.
        manager.Shell_PlayerStats.ConfirmMenu.SetActive(false);
        manager.Shell_Overlay = Fill(Add<ShellOverlay>(Obj("Overlay")), 1);
        manager.Shell_Overlay.HelpScreen.SetActive(false);
        // ColorCubeButtons is skipped, so Fill gives it no children.
        Fill(Add<ShellMuseum>(Obj("Museum")), 2, "ColorCubeButtons");
        Fill(manager, 2);
        // This is the Beautify object Status looks up while the Shell is loaded.
        Add<BeautifyEffect.Beautify>(Obj("Beautify"));

        Player(S0, 0);
    }

    // ---------------------------------------------------------------- Tutorial, Boss, Survival

    /// <summary>
    /// A short tutorial: its start text shows at once; the trigger at T1 shows the next text and
    /// the one at T2 hides it. The elevator at T3 loads World1_Level1.
    /// </summary>
    static void Tutorial()
    {
        var lm = Level(LevelManager.LevelTypes.Tutorial, 1, 0);
        lm.TutorialLoc = GUITutorial.TutorialLocations.Bottom;
        var m = Paths();
        var S = m.Node("S", 0, 0, NodeType.SafeNode, "StartMaze");
        m.Paths.PathStartNode = S;
        // T3, where the exit elevator stands, spawns no pellet.
        var T1 = m.Node("T1", 0, 4); var T2 = m.Node("T2", 0, 8); var T3 = m.Node("T3", 0, 12, NodeType.Intersection, null, false);
        Map.Link(S, Dir.Up, T1); Map.Link(T1, Dir.Up, T2); Map.Link(T2, Dir.Up, T3);
        var next = Box(Add<TutorialTrigger>(Obj("TutorialNext", null, 0, 4)), 1f);
        next.Type = TutorialTrigger.TriggerTypes.Next;
        next.ScreenLocation = GUITutorial.TutorialLocations.Top;
        var hide = Box(Add<TutorialTrigger>(Obj("TutorialHide", null, 0, 8)), 1f);
        hide.Type = TutorialTrigger.TriggerTypes.Hide;
        // The hide trigger is listed in the next trigger's ShowOthers.
        next.ShowOthers = new[] { hide };
        var exit = Elevator("TutorialExit", null, 0, 12);
        exit.LoadIntoLevel = true;
        // World 1, level 1 matches the registered name "World1_Level1".
        exit.LoadCustomWorld = 1;
        exit.LoadCustomLevel = 1;
        // The star that turns ultra at 100%, out of the player's reach.
        Fill(Add<StarController>(Obj("EndStar", null, 8, 12)), 1).UltraStar.SetActive(false);
        Walls(m.Nodes.Values);
        Landing(S);
        Player(S, 0);
    }

    /// <summary>
    /// A section from x = enter to x = exit: four nodes, 12 units long.
    /// </summary>
    static LevelSection Section(Map m, string name, LevelSection.EndLocations enter, LevelSection.EndLocations exit, bool active, bool spawner = false)
    {
        var g = Obj(name);
        var s = Add<LevelSection>(g);
        s.EnterLocation = enter;
        s.ExitLocation = exit;
        s.OffsetDistance = 12;
        // The x positions are the EndLocations values times 4. With enter equal to exit, c is b
        // and the section has three nodes; Distinct then removes the repeat from PathList. For a
        // change of side the path goes up from a, across from b to c, then up to d.
        float x0 = 4 * (int)enter, x1 = 4 * (int)exit;
        var a = m.Node(name + "_0", x0, 0, NodeType.Intersection, null, true, g.transform, false);
        var b = m.Node(name + "_1", x0, 4, NodeType.Intersection, null, true, g.transform, false);
        var c = x0 != x1 ? m.Node(name + "_2", x1, 4, NodeType.Intersection, null, true, g.transform, false) : b;
        var d = m.Node(name + "_3", x1, 8, NodeType.Intersection, null, true, g.transform, false);
        Map.Link(a, Dir.Up, b);
        if (c != b) Map.Link(b, x1 > x0 ? Dir.Right : Dir.Left, c);
        Map.Link(c, Dir.Up, d);
        s.PathStart = a;
        s.PathEnd = d;
        s.PathList = new List<PathController> { a, b, c, d }.Distinct().ToList();
        foreach (var n in s.PathList) n.BackDirection = Dir.Down;
        // The first node of each section is its hunter spawn.
        s.HunterSpawnNode = a;
        // The bottom of a and the top of d stay open so sections can join end to end.
        Walls(s.PathList, (a, Dir.Down), (d, Dir.Up));
        // The spawner trigger sits at d's position, 8 units up.
        if (spawner) Box(Add<LevelSectionSpawner>(Obj("Spawner", g.transform, x1, 8)), 1f);
        // The section is activated or hidden only after its walls are built under it, so the walls
        // follow its state.
        g.SetActive(active);
        return s;
    }

    static void Sections(LevelManager lm, Map m, bool spawners)
    {
        var M = LevelSection.EndLocations.Middle; var L = LevelSection.EndLocations.Left; var R = LevelSection.EndLocations.Right;
        // Only the start section is active; the five pooled sections start inactive.
        lm.StartLevelSection = Section(m, "StartSection", M, M, true, spawners);
        lm.LevelSections = new List<LevelSection>
        {
            Section(m, "MidLeft", M, L, false, spawners), Section(m, "LeftMid", L, M, false, spawners),
            Section(m, "MidRight", M, R, false, spawners), Section(m, "RightMid", R, M, false, spawners),
            Section(m, "Straight", M, M, false, spawners)
        };
        m.Paths.PathStartNode = lm.StartLevelSection.PathStart;
        lm.StartLevelSection.PathStart.tag = "StartMaze";
        // This wall, 2 units below the start node, closes the bottom that Section left open.
        SolidWall("StartWall", lm.StartLevelSection.transform, 0, -2, 3, 1);
        lm.StartLevelSection.PathStart.SafeNodeActive = true;
    }

    /// <summary>
    /// Boss: three random sections chained from the start section to the end section, whose
    /// elevator loads the saved progress. The boss stands on a portal and is sent to its pair.
    /// </summary>
    static void Boss()
    {
        var lm = Level(LevelManager.LevelTypes.Boss, 1, 0);
        var m = Paths();
        Sections(lm, m, false);
        // EndWall, 2 units above d at z = 8, closes the top that Section left open.
        lm.EndLevelSection = Section(m, "EndSection", LevelSection.EndLocations.Middle, LevelSection.EndLocations.Middle, true);
        SolidWall("EndWall", lm.EndLevelSection.transform, 0, 10, 3, 1);
        var exit = Elevator("BossExit", lm.EndLevelSection.transform, 0, 8);
        exit.LoadIntoLevel = true;
        exit.LoadCustomWorld = -1;
        // The star that turns ultra at 100%, out of the player's reach.
        Fill(Add<StarController>(Obj("EndStar", null, 8, 20)), 1).UltraStar.SetActive(false);
        // The portal stands at (20, 0) and its pair at (20, 8); only the portal has a TeleportTo,
        // which points at the pair.
        var portal = Elevator("BossPortal", null, 20, 0);
        var pair = Elevator("BossPortalPair", null, 20, 8);
        portal.TeleportTo = pair;
        // The landing node is kept out of PathList and is the pair's PortalStartNode.
        var landingNode = m.Node("BossLanding", 24, 8, NodeType.Intersection, null, false, null, false);
        pair.PortalStartNode = landingNode;
        var boss = Add<BossController>(Obj("Boss", null, 20, 0));
        Add<Rigidbody>(boss.gameObject);
        // The boss carries a child with a tagged 0.8-unit trigger, named BossPortalCollision.
        Box(Add<BossPortalDetect>(Obj("BossPortalCollision", boss.transform, 20, 0, "BossPortalCollision")), 0.8f);
        var bossEnemy = Enemy("BossEnemy", boss.transform, 20, 0, 0, global::Enemy.EnemyTypes.Boss);
        bossEnemy.BossParent = boss;
        Landing(lm.StartLevelSection.PathStart);
        Player(lm.StartLevelSection.PathStart, 0);
    }

    /// <summary>
    /// Survival: pooled random sections are added ahead as the player reaches each section's
    /// spawner; a wave follows from behind.
    /// </summary>
    static void Survival()
    {
        var lm = Level(LevelManager.LevelTypes.Survival, 1, 0);
        var m = Paths();
        Sections(lm, m, true);
        // The wave starts 12 units below the start node with a 2-unit box, speed 0.05 and a start
        // delay of 5.
        var wave = Box(Add<WaveController>(Obj("Wave", null, 0, -12)), 2f);
        wave.MoveSpeed = 0.05f;
        wave.StartDelay = 5;
        Landing(lm.StartLevelSection.PathStart);
        Player(lm.StartLevelSection.PathStart, 0);
    }
}
