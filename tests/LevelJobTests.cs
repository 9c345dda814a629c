/*
 * Plays the example's scenes, mostly World1_Level1, through the Play members imported with using
 * static and through EngineHost. Each test loads a scene with Start, sometimes seeding save data
 * first, then drives it with key names, frame steps, timed runs and named method calls. It then
 * checks the level, save, HUD and player state that results. Most tests end with NoErrors, so a
 * gameplay check also fails if the run logged an error. The asserted node names, positions and
 * counts come from the example scene's layout, so changing that scene changes these expectations.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// One test a job in a level, played in the example's scenes.
/// </summary>
public class LevelJobTests
{
    [Fact]
    public void LevelStartLoadsTheGuiSavesTheLevelOpenAndHandsMovementOver()
    {
        // The second argument seeds world 1, level 1 save data before the level runs; the asserts
        // below show that state 2 and two stars survive the level's own start-up save.
        Start("World1_Level1", () => SaveManager.SetWorldData(1, 1, 2, 2, 0, 0));
        Assert.NotNull(HudManager.Inst);
        Assert.False(LoadingManager.Inst.LoadingScreenObject.activeSelf);
        Assert.Equal(2, SaveManager.GetLevelState(1, 1));
        Assert.Equal(2, SaveManager.GetLevelStars(1, 1));
        Assert.Equal("S", Node);
        // Control is handed to the player at start, and the level has no elevator landing objects.
        Assert.True(Player.PlayerMovement);
        Assert.Empty(Object.FindObjectsOfType<ElevatorLanding>());
        // The HUD shows the discovery amount with a percent sign, for example "0%" if nothing is
        // discovered yet, and three hearts are shown for full hit points.
        Assert.Equal(LevelManager.Inst.DiscoverAmount + "%", HudManager.Inst.GUIHud.PelletCountText.text);
        Assert.Equal(3, HudManager.Inst.GUIHud.HitPointHearts.Count(h => h.activeSelf));
        // After two seconds of play the level timer must fall between 2.5 and 4.5; that range
        // leaves room for the time already run during Start.
        EngineHost.Run(2f);
        Assert.InRange(LevelManager.Inst.LevelTimer, 2.5f, 4.5f);
        NoErrors();
    }

    [Fact]
    public void MovingFollowsLinksStopsAtLockedNodesAndSpeedsUpPerDirection()
    {
        Start("World1_Level1");
        // W1 is a FlowThru node: it carries on to W2, and moving back carries on to S.
        Keys("right");
        Assert.Equal("W2", Node);
        Keys("left");
        Assert.Equal("S", Node);
        Keys("up");
        Assert.Equal("A", Node);
        // A's upward speed is doubled, so the next node is reached in about half a second.
        EngineHost.Key(KeyCode.UpArrow, true);
        EngineHost.Step();
        EngineHost.Key(KeyCode.UpArrow, false);
        EngineHost.Run(0.6f);
        Assert.Equal("B", Node);
        // Three more presses of up reach E; left from E is locked, so the player stays on E's spot
        // at z = 20.
        Keys("up", "up", "up");
        Assert.Equal("E", Node);
        Keys("left");
        Assert.Equal(new Vector3(0, 0, 20), Player.transform.position);
        NoErrors();
    }

    [Fact]
    public void PelletsRaisePelletsToSpendDiscoveryAndTheHud()
    {
        Start("World1_Level1");
        // These values are captured before the first pellet, so each assert below checks a change
        // of exactly one pellet rather than absolute totals.
        int spend = SaveManager.PlayerPelletSaved, total = SaveManager.PlayerTotalPellets, found = LevelManager.Inst.DiscoverAmount;
        Keys("up");
        Assert.Equal(spend + 1, SaveManager.PlayerPelletSaved);
        Assert.Equal(total + 1, SaveManager.PlayerTotalPellets);
        Assert.True(LevelManager.Inst.DiscoverAmount > found);
        Assert.Equal(LevelManager.Inst.DiscoverAmount + "%", HudManager.Inst.GUIHud.PelletCountText.text);
        // Jump shows the discovery amount over the player and raises ShowDiscover; 1.6 seconds
        // later the flag is cleared again.
        Keys("jump");
        Assert.Equal(LevelManager.Inst.DiscoverAmount + "%", Player.DiscoverText.text);
        Assert.True(Player.GetComponent<Animator>().GetBool("ShowDiscover"));
        EngineHost.Run(1.6f);
        Assert.False(Player.GetComponent<Animator>().GetBool("ShowDiscover"));
        NoErrors();
    }

    [Fact]
    public void PelletsAtFullDiscoveryShowTheUltraEndStar()
    {
        Start("World1_Level1");
        Assert.False(Find<StarController>("EndStar").UltraStar.activeSelf);
        // Forcing discovery to 100 before the jump is enough to play the player's full-discovery
        // effect and show the end star's ultra star.
        LevelManager.Inst.DiscoverAmount = 100;
        Keys("jump");
        Assert.True(Player.Player100FX.isPlaying);
        Assert.True(Find<StarController>("EndStar").UltraStar.activeSelf);
    }

    [Fact]
    public void PaintGivesATimedAuraLengthenedByTheSavedAuraTimeLevel()
    {
        // Aura time level 3 lengthens the red aura past 30 seconds. It is still on at 34 seconds
        // and gone by 37, and the door's Show flag follows it.
        Start("World1_Level1", () => SaveManager.PlayerAuraTimeLevelSaved = 3);
        Keys("up", "right");
        Assert.Equal(0, Player.currentColorId);
        Assert.Equal(1, SaveManager.PlayerAurasSaved);
        Assert.True(float.Parse(Player.TimerText.text) > 30f);
        Assert.True(Find<DoorController>().GetComponent<Animator>().GetBool("Show"));
        EngineHost.Run(34f);
        Assert.Equal(0, Player.currentColorId);
        EngineHost.Run(3f);
        Assert.Equal(-1, Player.currentColorId);
        Assert.False(Find<DoorController>().GetComponent<Animator>().GetBool("Show"));
        NoErrors();
    }

    [Fact]
    public void APermanentAuraBallSetsAndThenRemovesThePermanentAura()
    {
        Start("World1_Level1");
        Keys("up", "left");
        Assert.Equal(1, GameManager.Inst.PlayerPermAura);
        Assert.True(Player.PlayerHasPermAura);
        // Resetting the ball takes two steps to clear the permanent aura, returning it to -1.
        Find<PaintballController>("PermAuraBall").ResetPaintball();
        EngineHost.Step(2);
        Assert.Equal(-1, GameManager.Inst.PlayerPermAura);
        Assert.False(Player.PlayerHasPermAura);
    }

    [Fact]
    public void TheRainbowUpgradeTurnsEveryBallToColourTwelve()
    {
        Start("World1_Level1", () => SaveManager.RainbowAuraOnSaved = true);
        // Every paintball in the scene reports colour 12 as soon as the level starts, and picking
        // one up gives the player colour 12 too.
        Assert.All(Object.FindObjectsOfType<PaintballController>(), p => Assert.Equal(12, p.ObjectColor));
        Keys("up", "right");
        Assert.Equal(12, Player.currentColorId);
    }

    [Fact]
    public void AnEnemyIsDefeatedWithAMatchingAura()
    {
        Start("World1_Level1");
        // The player takes red paint, returns, and walks into the standing enemy at ER. With a
        // matching aura it is deactivated, counted as a defeat, and all three hit points stay.
        Keys("up", "right", "left", "up", "right");
        Assert.Equal("ER", Node);
        Assert.False(Find<EnemyController>("EnemyStanding").isActive);
        Assert.True(SaveManager.PlayerEnemiesSaved > 0);
        Assert.Equal(3, Player.PlayerHitPoints);
        NoErrors();
    }

    [Fact]
    public void ADefeatedLaserComesBackWhileADefeatedRingStaysDown()
    {
        Start("World1_Level1");
        // This route defeats the ring, whose first effect is turned off, and ends left of the
        // laser.
        Keys("up", "right", "left", "up", "up", "up", "up", "up", "up", "up", "left", "left");
        Assert.False(Find<EnemyRing>().MainFx[0].gameObject.activeSelf);
        int defeats = SaveManager.PlayerEnemiesSaved;
        // Stepping back right and waiting two seconds lets the laser return; moving left again
        // counts exactly one more defeat.
        Keys("right");
        EngineHost.Run(2f);
        Keys("left");
        Assert.Equal(defeats + 1, SaveManager.PlayerEnemiesSaved);
        Keys("right", "right");
        // Forty seconds with no paint lets the aura run out. Then the first step left reaches K
        // with no death, and the next one kills the player and respawns them at checkpoint C.
        EngineHost.Run(40f);
        Assert.Equal(-1, Player.currentColorId);
        Keys("left");
        Assert.Equal("K", Node);
        Assert.Equal(0, SaveManager.PlayerDeathsSaved);
        Keys("left");
        Assert.Equal(1, SaveManager.PlayerDeathsSaved);
        Assert.Equal("C", Node);
    }

    [Fact]
    public void ALaserTouchedByItsOwnBoxIsDefeatedAgainWhenItComesBack()
    {
        Start("World1_Level1");
        var laser = Find<EnemyController>("EnemyLaser");
        // Its own box across the lane is its touch box; the beam's is off.
        laser.GetComponent<BoxCollider>().center = Vector3.zero;
        laser.LaserList[0].GetComponent<Collider>().enabled = false;
        Keys("up", "right", "left", "up", "up", "up", "up", "up", "up", "up", "left", "left");
        Assert.False(laser.isActive);
        Keys("right");
        EngineHost.Run(2f);
        Assert.True(laser.isActive);
        Keys("left");
        Assert.False(laser.isActive);
    }

    [Fact]
    public void WithoutTheAuraTheEnemyKillsAndThePlayerRespawnsAtTheLastSafeNode()
    {
        Start("World1_Level1");
        // The player walks into the enemy with no aura. That costs one death and one hit point,
        // and the player is sent back to S at the origin.
        Keys("up", "up", "right");
        Assert.Equal(1, SaveManager.PlayerDeathsSaved);
        Assert.Equal("S", Node);
        Assert.Equal(new Vector3(0, 0, 0), Player.transform.position);
        // The check is at least 2, not exactly 2, because the heart refill may already have
        // started.
        Assert.True(Player.PlayerHitPoints >= 2);
        NoErrors();
    }

    [Fact]
    public void ARedAuraComesBackAfterARespawnAndRunsOutWithoutStoppingTheHeartRefill()
    {
        Start("World1_Level1");
        // The player picks up red paint and moves on, then 22 seconds pass before the forced
        // death, so the respawn happens with the aura still running.
        Keys("up", "right", "left", "up");
        EngineHost.Run(22f);
        Player.PlayerDie();
        Settle();
        Assert.Equal("S", Node);
        Assert.Equal(0, Player.currentColorId);
        // Up to 11 seconds are allowed for the hearts to refill to three. By then the restored
        // aura has run out, yet the refill still finished.
        Assert.True(Within(11f, () => Player.PlayerHitPoints == 3));
        Assert.Equal(-1, Player.currentColorId);
    }

    [Fact]
    public void LosingEveryHitPointRestartsTheLevelThroughTheDeathSequence()
    {
        Start("World1_Level1");
        Keys("up", "up", "right");
        Assert.Equal(2, Player.PlayerHitPoints);
        // After one hit, exactly two of the HUD's heart fills are active and full.
        Assert.Equal(2, HudManager.Inst.GUIHud.HitPointFills.Count(f => f.gameObject.activeSelf && f.value == 1));
        Assert.True(Within(11f, () => Player.PlayerHitPoints == 3));
        // Three more runs into the enemy take the refilled three hit points down to zero. The next
        // press right triggers a fifth death: 1 + 3 + 1 = 5.
        Keys("up", "up", "right", "up", "up", "right", "up", "up", "right", "up", "up");
        Assert.Equal(0, Player.PlayerHitPoints);
        EngineHost.Key(KeyCode.RightArrow, true);
        EngineHost.Step();
        EngineHost.Key(KeyCode.RightArrow, false);
        // The death screen must appear within a second. After two more seconds it is gone and hit
        // points are back to three, showing the level restarted.
        Assert.True(Within(1f, () => LoadingManager.Inst.DeathScreenObject.activeSelf));
        EngineHost.Run(2f);
        Assert.False(LoadingManager.Inst.DeathScreenObject.activeSelf);
        Assert.Equal(3, Player.PlayerHitPoints);
        Assert.Equal(5, SaveManager.PlayerDeathsSaved);
    }

    [Fact]
    public void EnemiesPatrolSwapColoursSpawnCopiesAndFadeLasers()
    {
        Start("World1_Level1");
        var patrol = Find<EnemyController>("EnemyPatrol");
        Vector3 before = patrol.transform.position;
        int colour = patrol.ObjectColor;
        // Half a second is enough for the patrol to move. Its colour must change within 1.1
        // seconds, and the spawner must already have made more than one copy.
        EngineHost.Run(0.5f);
        Assert.NotEqual(before, patrol.transform.position);
        Assert.True(Within(1.1f, () => patrol.ObjectColor != colour));
        var spawner = Find<EnemyController>("EnemySpawner");
        Assert.True(spawner.spawnedObjects.Count > 1);
        var laser = Find<EnemyController>("EnemyLaser");
        // LaserOff makes the beam fade: its particle lifetime drops below 0.01 within half a
        // second and rises above 0.3 by one second.
        Click(laser, "LaserOff");
        EngineHost.Run(0.5f);
        Assert.True(laser.LaserList[0].main.startLifetime.constant < 0.01f);
        EngineHost.Run(0.5f);
        Assert.True(laser.LaserList[0].main.startLifetime.constant > 0.3f);
        var ring = Find<EnemyRing>().GetComponent<Animator>();
        // The ring's isActive flag must flip within 1.1 seconds from whatever value it had, so the
        // test does not depend on the pulse phase.
        bool pulsing = ring.GetBool("isActive");
        Assert.True(Within(1.1f, () => ring.GetBool("isActive") != pulsing));
        // A spawner that cycles its colour keeps cycling once it has spawned.
        spawner.DoCycleMaterial = true;
        spawner.AlternateMaterial = LevelManager.Inst.AllColorMaterials[2];
        spawner.SetUp();
        Assert.True(Within(1.1f, () => spawner.ObjectColor == 2));
        // Spawned enemies on a looping path go round and round, shown.
        foreach (var spawned in spawner.spawnedObjects)
            spawned.GetComponent<EnemyController>().PathType = global::Enemy.EnemyPathOrder.Loop;
        // After ten seconds at least one spawned enemy is active, and every active one still shows
        // its mesh.
        EngineHost.Run(10f);
        Assert.Contains(spawner.spawnedObjects, s => s.activeSelf);
        Assert.All(spawner.spawnedObjects.Where(s => s.activeSelf), s => Assert.True(s.GetComponent<EnemyController>().EnemyMesh.activeSelf));
        NoErrors();
    }

    [Fact]
    public void TheHunterFollowsThePlayersPathAndCatchingSendsBothToTheCheckpoint()
    {
        Start("World1_Level1");
        // EB lies beyond the hunter's view radius.
        Keys("up", "up", "left");
        // A second of waiting with the player at EB leaves the hunter at its start and the path
        // recorder off.
        EngineHost.Run(1f);
        Assert.False(PathManager.Inst.isRecording);
        Assert.Equal(new Vector3(-8, 0, 12), Find<EnemyHunter>().transform.position);
        // This detour comes within the hunter's view, so recording starts. The next step is caught
        // by the hunter: one death, a respawn at C, and the hunter reset to its start.
        Keys("right", "up", "left");
        Assert.True(PathManager.Inst.isRecording);
        Keys("left");
        Assert.Equal(1, SaveManager.PlayerDeathsSaved);
        Assert.Equal("C", Node);
        Assert.Equal(new Vector3(-8, 0, 12), Find<EnemyHunter>().transform.position);
    }

    [Fact]
    public void SafeNodesLightUpAndACheckpointIsKeptOnce()
    {
        Start("World1_Level1");
        Keys("up", "up", "up");
        var C = PathManager.Inst.PathList.First(p => p.name == "C");
        // C is both the last safe node and the last checkpoint. Its icon is tinted white when lit,
        // while the unvisited first node keeps the level's first effect colour.
        Assert.Equal(PathManager.Inst.GetPathNodeId(C), PathManager.Inst.lastSafeNodeId);
        Assert.Equal(PathManager.Inst.GetPathNodeId(C), PathManager.Inst.lastCheckpointId);
        Assert.Equal(PathController.PathNodeTypes.SafeNode, C.NodeType);
        Assert.True(C.SafeNodeObject.GetComponent<SafeNode>().isActive);
        Assert.False(PathManager.Inst.PathList[0].SafeNodeObject.GetComponent<SafeNode>().isActive);
        Assert.Equal(Color.white, C.SafeNodeObject.GetComponent<SafeNode>().SafeNodeIcon.material.GetColor("_TintColor"));
        Assert.Equal(LevelManager.Inst.LevelFXColors[0], PathManager.Inst.PathList[0].SafeNodeObject.GetComponent<SafeNode>().SafeNodeIcon.material.GetColor("_TintColor"));
        // A safe node without an Animator lights up too.
        var bare = new GameObject("BareSafeNode").AddComponent<SafeNode>();
        bare.SafeNodeIcon = bare.gameObject.AddComponent<MeshRenderer>();
        bare.SafeNodeIcon.material = C.SafeNodeObject.GetComponent<SafeNode>().SafeNodeIcon.material;
        EngineHost.Step();
        bare.ActivateSafeNode(true);
        Assert.Equal(Color.white, bare.SafeNodeIcon.material.GetColor("_TintColor"));
        NoErrors();
    }

    [Fact]
    public void AFlingLaunchesThePlayerOntoTheNextFlingNode()
    {
        Start("World1_Level1");
        // The route ends on fling node FL at (4, 0, 12), where fling mode is on and the launch
        // button is shown.
        Keys("up", "up", "up", "left", "right", "right", "up");
        Assert.Equal(new Vector3(4, 0, 12), Player.transform.position);
        Assert.True(Player.PlayerFlingMode);
        Assert.True(LoadingManager.Inst.LaunchButton.activeSelf);
        // The launch follows the pointer onto FL2, twelve units along x at (16, 0, 12).
        Keys("jump");
        Assert.Equal("FL2", Node);
        Assert.Equal(new Vector3(16, 0, 12), Player.transform.position);
        // The hunter, which saw the player at HN, catches them at FB: the respawn at the
        // checkpoint is no fling node.
        Keys("down");
        // Three and a half seconds are allowed for the capture and respawn at C; from there jump,
        // right, jump reaches FL2 again.
        EngineHost.Run(3.5f);
        Assert.Equal("C", Node);
        Keys("jump", "right", "jump");
        Assert.Equal("FL2", Node);
        NoErrors();
    }

    [Fact]
    public void AFlingWithNoLandingWithinTwoSecondsIsADeath()
    {
        Start("World1_Level1");
        Keys("up", "up", "up", "right");
        // FL's pointer has swung round to up-right.
        EngineHost.Run(5f);
        Keys("jump");
        Assert.Equal(1, SaveManager.PlayerDeathsSaved);
        Assert.DoesNotContain("Sound: PlayerImpact", Log);
        Assert.Equal("FL", Node);
        Assert.Equal(new Vector3(4, 0, 12), Player.transform.position);
        Assert.Equal(2, Player.PlayerHitPoints);
    }

    [Fact]
    public void AWallKnocksThePlayerBackToTheNodeAndTakesTheDetectorsColour()
    {
        Start("World1_Level1");
        // Moving down from S hits the wall and bounces back to within 0.01 of the origin.
        Keys("down");
        Assert.Equal("S", Node);
        Assert.True(Vector3.Distance(Vector3.zero, Player.transform.position) < 0.01f);
        Keys("up", "up", "up", "up");
        // The wall's colour object already uses the material named Red, which the detector gave
        // it, before the player touches it.
        Assert.Equal("Red", Find<WallController>("Wall").ColorObject.GetComponent<MeshRenderer>().material.name);
        Keys("right");
        // Hitting the wall plays the impact sound and leaves the player on D, within one unit of
        // (0, 0, 16).
        Assert.Contains("Sound: PlayerImpact", Log);
        Assert.Equal("D", Node);
        Assert.True(Vector3.Distance(new Vector3(0, 0, 16), Player.transform.position) < 1f);
        NoErrors();
    }

    [Fact]
    public void AFallingTileFallsAndComesBackAfterThreeSeconds()
    {
        Start("World1_Level1");
        Keys("up", "up", "up", "up", "up");
        var tile = Find<GroundController>("FallingTile").GetComponent<Animator>();
        // Stepping on the tile sets Fall, and three seconds later it is cleared.
        Assert.True(tile.GetBool("Fall"));
        EngineHost.Run(3f);
        Assert.False(tile.GetBool("Fall"));
    }

    [Fact]
    public void AFallTriggerHoldsThePlayerUntilRespawn()
    {
        Start("World1_Level1");
        Keys("up", "up", "up", "up", "up", "up");
        // The right key is held for one step and then released. After a second the fall trigger
        // has stuck the player and taken away movement until the death and respawn at (0, 0, 12).
        EngineHost.Key(KeyCode.RightArrow, true);
        EngineHost.Step();
        EngineHost.Key(KeyCode.RightArrow, false);
        EngineHost.Run(1f);
        Assert.True(Player.playerIsStuck);
        Assert.False(Player.PlayerMovement);
        Player.PlayerDie();
        Settle();
        Assert.False(Player.playerIsStuck);
        Assert.Equal(new Vector3(0, 0, 12), Player.transform.position);
    }

    [Fact]
    public void AColourDoorBouncesThePlayerAndBreaksForAMatchingAura()
    {
        Start("World1_Level1");
        Keys("up", "up", "up", "up", "up", "up", "left");
        Assert.Equal("F", Node);
        // The aura is set to colour 0 directly. The move left then passes the door to FD, and
        // every collider under the door is disabled.
        Player.currentColorId = 0;
        Keys("left");
        Assert.Equal("FD", Node);
        Assert.All(Find<DoorController>().GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
    }

    [Fact]
    public void AHiddenTriggerOpensItsAreaAndAHintDrawsTheCamera()
    {
        Start("World1_Level1");
        var area = Find<HiddenArea>();
        var hp = PathManager.Inst.PathList.First(p => p.name == "HP");
        Keys("up", "up", "up", "up", "up", "up", "up");
        // HP's pellet stays hidden until the trigger to the right has opened the area; after that
        // the pellet and the second trigger are active.
        Assert.False(hp.transform.Find("Pellet").gameObject.activeSelf);
        Keys("right");
        EngineHost.Run(1f);
        Assert.False(area.isHidden);
        Assert.True(hp.transform.Find("Pellet").gameObject.activeSelf);
        Assert.True(Find<HiddenTrigger>("HiddenTriggerAgain").gameObject.activeSelf);
        Keys("left", "left");
        // Two steps left light the hint. The camera then moves more than 4 units ahead of its
        // usual offset within a second and comes back within one unit by four seconds.
        Assert.True(Find<LevelHint>().HighlightBase.activeSelf);
        var camera = Player.PlayerCamera;
        EngineHost.Run(1f);
        Assert.True(camera.transform.position.z > Player.transform.position.z + camera.Offset.z + 4);
        EngineHost.Run(3f);
        Assert.True(camera.transform.position.z < Player.transform.position.z + camera.Offset.z + 1);
        NoErrors();
    }

    [Fact]
    public void ATeleportSendsThePlayerToItsPairAndOnAlongTheFlowThru()
    {
        Start("World1_Level1");
        Keys("up", "up", "up", "up", "up", "up", "up", "up", "right");
        // Settle lets the teleport finish before the node is read. The FlowThru leaves the player
        // on T3, and moving down leads to T1 at (4, 0, 32).
        Settle();
        Assert.Equal("T3", Node);
        EngineHost.Run(2f);
        Keys("down");
        Assert.Equal("T1", Node);
        Assert.Equal(new Vector3(4, 0, 32), Player.transform.position);
        NoErrors();
    }

    [Fact]
    public void PauseShowsThePauseRoomAndItsExitElevatorLeadsToTheShell()
    {
        Start("World1_Level1");
        // Enter pauses the level. The timer value is captured so the check after a second of pause
        // shows the timer frozen while the player is moved to PauseStart.
        Keys("up", "enter");
        Assert.Equal(LevelManager.LevelStates.Pause, LevelManager.Inst.LevelState);
        float timer = LevelManager.Inst.LevelTimer;
        EngineHost.Run(1f);
        Assert.Equal("PauseStart", Node);
        var pause = HudManager.Inst.GUIPause;
        // The pause screen names the world and tints the name with the level's first effect
        // colour.
        Assert.Equal("Red World 01", pause.WorldName.text);
        Assert.Equal(LevelManager.Inst.LevelFXColors[0], pause.WorldName.color);
        Assert.True(LoadingManager.Inst.ExitButton.activeSelf);
        Assert.Equal(timer, LevelManager.Inst.LevelTimer);
        // The map screen opens from pause, and b returns to pause. Left then takes the exit
        // elevator, and after three seconds the Shell scene is loaded.
        Click(pause, "MapScreen", true);
        Assert.Equal(LevelManager.LevelStates.Map, LevelManager.Inst.LevelState);
        Keys("b");
        Assert.Equal(LevelManager.LevelStates.Pause, LevelManager.Inst.LevelState);
        Keys("left");
        EngineHost.Run(3f);
        Assert.Equal("Shell", Scene);
        NoErrors();
    }

    [Fact]
    public void ThePauseRoomsReturnElevatorContinuesFromThePausedNode()
    {
        Start("World1_Level1");
        // Esc pauses and right takes the return elevator. The level is playing again from A, the
        // node where it was paused, with the pause GUI hidden.
        Keys("up", "esc", "right");
        Assert.Equal(LevelManager.LevelStates.Playing, LevelManager.Inst.LevelState);
        Assert.Equal("A", Node);
        Assert.False(HudManager.Inst.GUIPause.gameObject.activeSelf);
    }

    [Fact]
    public void TheEndStarSavesTheLevelOpensTheNextAndShowsTheResults()
    {
        Start("World1_Level1");
        ToEndStar();
        Assert.Equal(LevelManager.LevelStates.End, LevelManager.Inst.LevelState);
        // Finishing saves level 1 as state 2 and opens level 2 as state 1. It also sets the saved
        // level to 12, gives one star, and stores a time text.
        Assert.Equal(2, SaveManager.GetLevelState(1, 1));
        Assert.Equal(1, SaveManager.GetLevelState(1, 2));
        Assert.Equal(12, SaveManager.PlayerLevelSaved);
        Assert.Equal(1, SaveManager.PlayerStarsSaved);
        Assert.NotEqual("", SaveManager.GetLevelTimeText(1, 1));
        Assert.Equal("Level_Exit", EngineHost.AnimatorState(LevelManager.Inst.LevelCinematics.GetComponent<Animator>()));
        var end = HudManager.Inst.GUIEndLevel;
        EngineHost.Run(6f);
        Assert.True(end.NextBtn.gameObject.activeSelf);
        // Points are the level timer times ten, rounded. For example, a timer of 12.34 gives 123,
        // shown as "123<size=18> pts</size>" and saved as the first comma-separated field of world
        // 1's points data.
        int points = Mathf.RoundToInt(LevelManager.Inst.LevelTimer * 10);
        Assert.Equal(points + "<size=18> pts</size>", end.TotalScoreText.text);
        Assert.Equal(points.ToString(), SaveManager.SavedPointsData(1).Split(',')[0]);
        Assert.Equal(1, SaveManager.GetLevelStars(1, 1));
        Click(end, "GoToNextLevel");
        EngineHost.Run(2f);
        Assert.Equal("World1_Level2", Scene);
        NoErrors();
    }

    [Fact]
    public void ReplayingTheResultsCountsEveryStarAgainFromZero()
    {
        Start("World1_Level1");
        // Finished before the timer's first tick, with few completion points (under one a frame),
        // fully discovered and worth the level's star points: each row counts out, three stars.
        LevelManager.Inst.StopCoroutine("TimerGo");
        LevelManager.Inst.LevelTimer = 0;
        LevelManager.Inst.LevelPoints = 20;
        LevelManager.Inst.DiscoverAmount = 100;
        GameManager.Inst.AllWorldData[0].LevelInfoData[0].LevelPoints = 40;
        ToEndStar();
        EngineHost.Run(6f);
        // Replaying runs the count again from zero. With the values set above, the first score
        // star is shown, 40 points are saved, and three stars are kept.
        Click(HudManager.Inst.GUIEndLevel, "ReplayAnimation");
        EngineHost.Run(6f);
        Assert.True(HudManager.Inst.GUIEndLevel.TotalScoreStars[0].gameObject.activeSelf);
        Assert.Equal("40", SaveManager.SavedPointsData(1).Split(',')[0]);
        Assert.Equal(3, SaveManager.GetLevelStars(1, 1));
    }

    [Fact]
    public void TheExitElevatorLoadsTheNextLevel()
    {
        Start("World1_Level1");
        ToEndStar();
        Click(Player, "PlayerExitMaze");
        EngineHost.Run(4f);
        Assert.Equal("World1_Level2", Scene);
        // The unloaded level's manager no longer hears scene loads.
        var loaded = (System.Delegate)typeof(UnityEngine.SceneManagement.SceneManager).GetField("sceneLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.Single(loaded.GetInvocationList(), h => h.Target is LevelManager);
    }

    [Fact]
    public void TheBossLevelChainsSectionsFromStartToEnd()
    {
        Start("Boss");
        var lm = LevelManager.Inst;
        var section = lm.StartLevelSection;
        int chained = 0;
        // The walk follows each section's end node up to the next section until it reaches the end
        // section's start. Each joint must match exit to entry and link back through DownNode, and
        // no chained section may be in LevelSections.
        while (section.PathEnd.UpNode != lm.EndLevelSection.PathStart)
        {
            var next = section.PathEnd.UpNode.GetComponentInParent<LevelSection>();
            Assert.Equal(section.ExitLocation, next.EnterLocation);
            Assert.Same(section.PathEnd, next.PathStart.DownNode);
            Assert.DoesNotContain(next, lm.LevelSections);
            section = next;
            chained++;
        }
        // The number of joints walked must equal LevelSectionTotal. The last section must lead
        // into the end section, and the boss must stand at (24, 0, 8).
        Assert.Equal(lm.LevelSectionTotal, chained);
        Assert.Equal(section.ExitLocation, lm.EndLevelSection.EnterLocation);
        Assert.Equal(new Vector3(24, 0, 8), Find<BossController>().transform.position);
        LevelManager.Inst.DiscoverAmount = 100;
        Keys("jump");
        Assert.True(Find<StarController>().UltraStar.activeSelf);
        NoErrors();
    }

    [Fact]
    public void SurvivalAddsSectionsAheadAndSavesTheBestDistanceAtTheEnd()
    {
        Start("Survival");
        Keys("up", "up");
        // The log line shows that the section's trigger saw the player. The jump then shows the
        // distance run, 14 metres.
        Assert.Contains("Collided object is player.", Log);
        Keys("jump");
        Assert.Equal("14 M", Player.DiscoverText.text);
        // The first death only takes a hit point, leaving two. With one hit point left, the second
        // death ends the run and saves 14 as the best distance, which the death screen also shows.
        Player.PlayerDie();
        Assert.Equal(2, Player.PlayerHitPoints);
        Settle();
        Keys("up", "up");
        Player.PlayerHitPoints = 1;
        Player.PlayerDie();
        Assert.Equal(14, SaveManager.SavedSurvivalDistance(1));
        Assert.Equal("14 M", LoadingManager.Inst.DeathDistanceText.text);
    }

    [Fact]
    public void ATutorialShowsItsStartTextThenTheNextThenHidesIt()
    {
        Start("Tutorial");
        var tutorial = Find<GUITutorial>();
        // The first base shows the first string. One step up switches to the second base and
        // string in the same text field, and the next step hides every base.
        Assert.True(tutorial.TutorialBase[0].activeSelf);
        Assert.Equal(tutorial.TutorialStrings[0], tutorial.TutorialText[0].text);
        Keys("up");
        Assert.True(tutorial.TutorialBase[1].activeSelf);
        Assert.Equal(tutorial.TutorialStrings[1], tutorial.TutorialText[0].text);
        Keys("up");
        Assert.All(tutorial.TutorialBase, b => Assert.False(b.activeSelf));
        NoErrors();
    }

    [Fact]
    public void MovingObjectsSlideRunesSpinAndABoughtSpinSpinsThePlayer()
    {
        // With spin bought, half a second moves the mover while its local y stays at 1. It also
        // turns the rune and spins the player's ObjectToSpin.
        Start("World1_Level1", () => SaveManager.PlayerSpinOnSaved = true);
        var mover = Find<MovingObject>().BaseObject;
        var rune = Find<RuneObject>().RuneBase;
        Vector3 at = mover.localPosition;
        Quaternion turned = rune.localRotation, spun = Player.ObjectToSpin.transform.localRotation;
        EngineHost.Run(0.5f);
        Assert.NotEqual(at, mover.localPosition);
        Assert.Equal(1f, mover.localPosition.y);
        Assert.NotEqual(turned.eulerAngles, rune.localRotation.eulerAngles);
        Assert.NotEqual(spun.eulerAngles, Player.ObjectToSpin.transform.localRotation.eulerAngles);
    }
}
