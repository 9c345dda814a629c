/*
 * Checks the rules beneath the shell and level jobs: SaveManager's keep-the-best merging and its
 * text forms, LevelManager's discovery and timer text, the build caps on the continue sign and
 * elevator, the fling snap, survival section chaining, the shop's payment checks, colour matching
 * and world unlocking. Save-only tests call EngineHost.Reset directly, and the rest go through
 * Play.Start, whose beforeLoad callback seeds saved values or GameManager settings before the
 * scene loads so the scene's setup sees them. Play.Keys and ToEndStar drive the player, and the
 * asserts then read the managers' statics and scene objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The rules the jobs rest on: saving, discovery and timer text, the build caps, the fling's snap,
/// section chaining, the shop's payments, colour matching and the mended slips.
/// </summary>
public class RuleTests
{
    [Fact]
    public void SavedLevelsKeepTheirBestValuesAndAZeroKeepsWhatIsSaved()
    {
        EngineHost.Reset();
        SaveManager.SetWorldData(1, 1, 2, 3, 80, 50f);
        // A second write with a lower state and stars and a zero discovery and time leaves 2, 3,
        // 80 and 0:50.0, so a zero doesn't overwrite what is saved.
        SaveManager.SetWorldData(1, 1, 1, 1, 0, 0);
        Assert.Equal(2, SaveManager.GetLevelState(1, 1));
        Assert.Equal(3, SaveManager.GetLevelStars(1, 1));
        Assert.Equal(80, SaveManager.GetDiscovery(1, 1));
        Assert.Equal("0:50.0", SaveManager.GetLevelTimeText(1, 1));
        // Discovery keeps the higher value and time the lower: 90 beats both 80 and 70, and 40
        // beats both 50 and 60.
        SaveManager.SetWorldData(1, 1, 2, 3, 90, 40f);
        SaveManager.SetWorldData(1, 1, 2, 3, 70, 60f);
        Assert.Equal(90, SaveManager.GetDiscovery(1, 1));
        Assert.Equal("0:40.0", SaveManager.GetLevelTimeText(1, 1));
        // The per-world strings hold eight comma-separated slots. Level 2's slot holds 500 after
        // the later 300, and the discovery string keeps world 1 level 1's 90 in the first slot.
        SaveManager.SetWorldData(1, 2, 2, 1, 0, 500);
        SaveManager.SetWorldData(1, 2, 2, 1, 0, 300);
        Assert.Equal("0,500,0,0,0,0,0,0", SaveManager.SavedPointsData(1));
        Assert.Equal("90,0,0,0,0,0,0,0", SaveManager.SavedDiscoveryData(1));
        // No SetTime100Time call was made for level 2, so its text is empty.
        Assert.Equal("", SaveManager.GetTime100(1, 2));
        // Survival distance keeps the longest value for each world: 30 after 40 leaves 40, and an
        // unset world reads 0.
        SaveManager.SetSurvivalDistance(2, 40);
        SaveManager.SetSurvivalDistance(2, 30);
        Assert.Equal(40, SaveManager.SavedSurvivalDistance(2));
        Assert.Equal(0, SaveManager.SavedSurvivalDistance(1));
    }

    [Fact]
    public void TotalsStartAtTheirFirstValuesAndTheTimeReadsAsHoursMinutesSeconds()
    {
        // Reset with no argument leaves the starting totals the asserts expect: 11 for the saved
        // level and 3 hit points.
        EngineHost.Reset();
        Assert.Equal(11, SaveManager.PlayerLevelSaved);
        Assert.Equal(3, SaveManager.PlayerHitPoints);
        // 3725.4 seconds is 1 hour, 2 minutes and 5.4 seconds. The text drops the fraction and
        // pads minutes and seconds to two digits.
        SaveManager.PlayerTimeSaved = 3725.4f;
        Assert.Equal("1:02:05", SaveManager.PlayerTimeText);
        // GetPoints groups thousands with commas, so 12345 reads 12,345. The component is built on
        // a new GameObject, outside any scene.
        Assert.Equal("12,345", new GameObject().AddComponent<GameManager>().GetPoints(12345));
    }

    [Fact]
    public void DiscoveryIsAFlooredPercentageAndTheTimerReadsAsMinutesAndSeconds()
    {
        Start("World1_Level1");
        var lm = LevelManager.Inst;
        lm.DiscoverTotal = 20;
        lm.DiscoverAmount = 6;
        Assert.Equal(35, lm.DiscoverAmount);
        // 75.3 seconds reads as 1 minute 15.3 seconds, and 9.5 pads its seconds to 0:09.5.
        lm.LevelTimer = 75.3f;
        Assert.Equal("1:15.3", lm.ConvertTimer());
        lm.LevelTimer = 9.5f;
        Assert.Equal("0:09.5", lm.ConvertTimer());
        // With LevelId 0 the timer text is empty.
        lm.LevelId = 0;
        Assert.Equal("", lm.ConvertTimer());
    }

    /// <summary>
    /// Each case sets the build type, a dev cap of 2 and a saved level before the shell loads. The
    /// sign and the scene loaded by the up key's elevator must both show the capped level; for
    /// example, Demo with 35 gives Red 08 and World1_Level8.
    /// </summary>
    [Theory]
    [InlineData(GameManager.GameBuildTypes.Demo, 35, "Red 08", "World1_Level8")]
    [InlineData(GameManager.GameBuildTypes.Dev, 45, "Orange 08", "World2_Level8")]
    [InlineData(GameManager.GameBuildTypes.TrialFull, 35, "Yellow 05", "World3_Level5")]
    public void TheContinueSignAndTheShellElevatorKeepWithinTheBuildsCap(GameManager.GameBuildTypes build, int saved, string sign, string scene)
    {
        Start("Shell", () =>
        {
            GameManager.Inst.BuildType = build;
            GameManager.Inst.DevBuildCap = 2;
            SaveManager.PlayerLevelSaved = saved;
        });
        Assert.Equal(sign, ShellManager.Inst.PlayFromLevelName.text);
        // Only the Demo build shows the full-game barrier.
        Assert.Equal(build == GameManager.GameBuildTypes.Demo, LevelManager.Inst.FullGameBarrier.activeSelf);
        Keys("up");
        // Three seconds give the elevator time to load its scene before Scene is read.
        EngineHost.Run(3f);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void ADemoLevelsExitElevatorPastWorldOneLeadsToTheShell()
    {
        Start("World2_Level1");
        ToEndStar();
        // PlayerExitMaze is invoked directly once the end star is reached. Four seconds cover the
        // load, after which the saved level is expected to be 22.
        Click(Player, "PlayerExitMaze");
        EngineHost.Run(4f);
        Assert.Equal("Shell", Scene);
        Assert.Equal(22, SaveManager.PlayerLevelSaved);
    }

    /// <summary>
    /// Snap traced per case: 100 is 10 from 90 and snaps to it, and 125 is 10 from 135 and snaps to
    /// it. 110 is 20 from 90 and 25 from 135, so it stays at 110.
    /// </summary>
    [Theory]
    [InlineData(100f, 90f)]
    [InlineData(125f, 135f)]
    [InlineData(110f, 110f)]
    public void TheFlingSnapsToAMultipleOf45DegreesWithin15(float pointer, float launched)
    {
        Start("World1_Level1");
        // Three ups and a right reach the fling node named FL in World1_Level1.
        Keys("up", "up", "up", "right");
        var fling = PathManager.Inst.PathList.First(p => p.name == "FL").FlingNodeObject.GetComponent<FlingNode>();
        fling.PointerObject.eulerAngles = new Vector3(0, pointer, 0);
        // FlingPlayer(0f) launches along the pointer's yaw, which is read back from the player's y
        // angle to two decimals.
        Player.FlingPlayer(0f);
        Assert.Equal(launched, Player.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void ARespawnOnAFlingNodeLandsBeforeControlReturns()
    {
        Start("World1_Level1");
        Keys("up", "up", "up", "right", "jump", "down");
        // The player dies after the fling's jump and a step down, then 1.5 seconds pass for the
        // respawn. The next down must start from the landed spot and end at FB, at (16, 0, 8).
        Player.PlayerDie();
        EngineHost.Run(1.5f);
        Keys("down");
        Assert.Equal("FB", Node);
        Assert.Equal(new Vector3(16, 0, 8), Player.transform.position);
    }

    [Fact]
    public void SurvivalChainsEachNewSectionToTheLastInTheWorldColour()
    {
        Start("Survival");
        var start = LevelManager.Inst.StartLevelSection;
        // Survival starts with three chained sections, and two ups add a fourth.
        Assert.Equal(3, Chain(start).Count);
        Keys("up", "up");
        var chain = Chain(start);
        Assert.Equal(4, chain.Count);
        // The new section joins the last one: its PathStart's DownNode is the previous PathEnd,
        // and its EnterLocation equals the previous ExitLocation.
        Assert.Same(chain[2].PathEnd, chain[3].PathStart.DownNode);
        Assert.Equal(chain[2].ExitLocation, chain[3].EnterLocation);
        Assert.Equal("Red", chain[3].GetComponentInChildren<WallController>().ColorObject.GetComponent<MeshRenderer>().material.name);
    }

    /// <summary>
    /// Follows each section's PathEnd.UpNode to the LevelSection above it and stops at the first
    /// section whose PathEnd has no UpNode. The list runs upward from the given section.
    /// </summary>
    static System.Collections.Generic.List<LevelSection> Chain(LevelSection section)
    {
        var chain = new System.Collections.Generic.List<LevelSection> { section };
        while (chain.Last().PathEnd.UpNode != null)
            chain.Add(chain.Last().PathEnd.UpNode.GetComponentInParent<LevelSection>());
        return chain;
    }

    [Fact]
    public void TheShopSellsNothingWithoutEnoughPelletsAndAShapeOnlyOnce()
    {
        Start("Shell", () => SaveManager.PlayerPelletSaved = 40);
        var shop = ShellManager.Inst.Shell_Shop;
        // With 40 pellets the 50-pellet rainbow aura is refused, and AddTime(false, 10) leaves the
        // aura time level at 0.
        shop.ActivateRainbowAura(true, 50);
        Assert.False(SaveManager.RainbowAuraOnSaved);
        shop.AddTime(false, 10);
        Assert.Equal(0, SaveManager.PlayerAuraTimeLevelSaved);
        // The sphere costs 30 and leaves 10. The cube at 0 and a second sphere purchase don't
        // change the count, so a shape is charged only once.
        shop.UpdatePlayerShape(PlayerManager.PlayerShapes.Sphere, 30);
        shop.UpdatePlayerShape(PlayerManager.PlayerShapes.Cube, 0);
        shop.UpdatePlayerShape(PlayerManager.PlayerShapes.Sphere, 30);
        Assert.Equal(10, SaveManager.PlayerPelletSaved);
        // Turning spin on at 10 leaves 0, and turning it off charges nothing and disables the
        // spin.
        shop.AddSpin(true, 10);
        shop.AddSpin(false, 10);
        Assert.Equal(0, SaveManager.PlayerPelletSaved);
        Assert.False(Player.ObjectToSpin.GetComponent<ObjectSpin>().enabled);
        // With 0 pellets, colour can't be bought.
        shop.AddColor(true, 10);
        Assert.False(SaveManager.PlayerColorOnSaved);
    }

    [Fact]
    public void APermanentAuraOrColourTwelveDefeatsEnemiesOfAnyMatchingColour()
    {
        Start("World1_Level1");
        // With permanent aura 0 set before walking, the enemy reached by up, up, right is inactive
        // after the contact.
        Player.SetPermAura(0);
        Keys("up", "up", "right");
        Assert.False(Find<EnemyController>("EnemyStanding").isActive);
        // Colour id 12 lets the player walk back two lefts to EB with no saved death.
        Player.currentColorId = 12;
        Keys("left", "left");
        Assert.Equal("EB", Node);
        Assert.Equal(0, SaveManager.PlayerDeathsSaved);
    }

    [Fact]
    public void ARedPermanentAuraIsKeptAtLevelStart()
    {
        // The aura set on GameManager before the load must survive the level's start, so
        // PlayerHasPermAura is true and the first colour mesh is shown.
        Start("World1_Level1", () => GameManager.Inst.PlayerPermAura = 0);
        Assert.True(Player.PlayerHasPermAura);
        Assert.True(Player.playerShape.PlayerColorMeshes[0].gameObject.activeSelf);
    }

    [Fact]
    public void TheExitOfAWorldsLastLevelOpensTheNextWorld()
    {
        // A world count of 1 makes World1_Level1 the world's last level. Reaching its end star
        // then sets world 2 level 1 to state 1 and saves level 21.
        Start("World1_Level1", () => GameManager.Inst.WorldCounts[0] = 1);
        ToEndStar();
        Assert.Equal(1, SaveManager.GetLevelState(2, 1));
        Assert.Equal(21, SaveManager.PlayerLevelSaved);
    }

    [Fact]
    public void TheWorldsAuraBarrierOpensAtFullDiscoveryAndItsRemoveTextFollowsTheAura()
    {
        Start("Shell", () =>
        {
            // All eight world 1 levels are saved at discovery 100 with a permanent aura, so the
            // aura and music barriers open. The aura's remove text shows until SetPermAura(-1)
            // hides it.
            for (int l = 1; l <= 8; l++) SaveManager.SetWorldData(1, l, 2, 2, 100, 0);
            GameManager.Inst.PlayerPermAura = 0;
        });
        var select = Find<ShellLevelSelect>();
        Assert.False(select.AuraBarrier.gameObject.activeSelf);
        Assert.False(select.MusicBarrier.gameObject.activeSelf);
        Assert.True(select.AuraRemoveTxt.activeSelf);
        Player.SetPermAura(-1);
        Assert.False(select.AuraRemoveTxt.activeSelf);
    }
}
