/*
 * Drives each shell job the way a player would. Play.Start loads the Shell, Tutorial or a level
 * with saved values seeded in beforeLoad, Keys walks the player into triggers, and Click invokes
 * button handlers by name, then steps one frame so their effects show. The asserts read the UI
 * texts, barriers, animators, PlayerPrefs, SaveManager's statics and the audio mute state that the
 * jobs set. Most tests end with NoErrors, which requires that no error was logged. Some tests
 * start in a level or the tutorial and follow its elevator.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// One test a job in the shell, and the elevators that leave a level for it.
/// </summary>
public class ShellJobTests
{
    [Fact]
    public void TheShellStartsWithTheDemoBarrierAndTheContinueSignInTheWorldColour()
    {
        // Saved level 15 gives the sign Red 05, coloured with the first LevelFXColors entry, along
        // with the red pillar and ground materials.
        Start("Shell", () => SaveManager.PlayerLevelSaved = 15);
        Assert.True(Player.PlayerMovement);
        Assert.True(LevelManager.Inst.FullGameBarrier.activeSelf);
        Assert.Equal("Red 05", ShellManager.Inst.PlayFromLevelName.text);
        Assert.Equal(LevelManager.Inst.LevelFXColors[0], ShellManager.Inst.PlayFromLevelName.color);
        Assert.Equal("Red", ShellManager.Inst.PlayFromColorPillars[0].SecondaryObject.GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Ground_Red", ShellManager.Inst.Ground.GroundMesh.material.name);
        Assert.True(LoadingManager.Inst.ExitButton.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheWorldSelectShowsTheSavedProgressAndAStarRevealsItsUltraStar()
    {
        Start("Shell", () =>
        {
            // World 1 level 1 is saved with discovery 100 and a Time100 of 75.3 seconds, level 2
            // with state 1 only, and world 1 with a survival distance of 42.
            SaveManager.SetWorldData(1, 1, 2, 2, 100, 75.3f);
            SaveManager.SetTime100Time(1, 1, 75.3f);
            SaveManager.SetWorldData(1, 2, 1);
            SaveManager.SetSurvivalDistance(1, 42);
        });
        var select = Find<ShellLevelSelect>("World1Select");
        // World 1's door is open and world 2's is closed.
        Assert.True(select.WorldDoor.GetComponent<Animator>().GetBool("isDoorOpen"));
        Assert.False(Find<ShellLevelSelect>("World2Select").WorldDoor.GetComponent<Animator>().GetBool("isDoorOpen"));
        // With one level saved with stars and full discovery, both totals read 1/8.
        Assert.Equal("1/8", select.LevelStarText.text);
        Assert.Equal("1/8", select.DiscoverStarText.text);
        Assert.Equal("42M", select.SurvivalDistanceText.text);
        Assert.Equal("100%", select.LevelDiscoverTexts[0].text);
        // Level 1's barrier is down and level 2's is up, and the music and aura barriers stay up.
        Assert.False(select.LevelBarriers[0].gameObject.activeSelf);
        Assert.True(select.LevelBarriers[1].gameObject.activeSelf);
        Assert.True(select.MusicBarrier.gameObject.activeSelf);
        Assert.True(select.AuraBarrier.gameObject.activeSelf);
        var star = select.LevelStars[0];
        // Before collection, the first star must show its ultra star.
        Assert.True(star.MeshObject.activeSelf || star.UltraStar.activeSelf);
        Assert.True(star.UltraStar.activeSelf);
        // Walking left collects the star. After one second the Collect trigger has fired, the
        // ultra star is hidden and the star shows the Time100 text 1:15.3.
        Keys("left");
        EngineHost.Run(1f);
        Assert.True(EngineHost.Triggered(star.GetComponent<Animator>(), "Collect"));
        Assert.False(star.UltraStar.activeSelf);
        Assert.Equal("1:15.3", star.TimeText.text);
        Assert.False(select.LevelStars[1].MeshObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void OptionsAreKeptInPlayerPrefsAndQualityCyclesWithBeautify()
    {
        Start("Shell");
        var options = ShellManager.Inst.Shell_Options;
        var beautify = Find<BeautifyEffect.Beautify>();
        Assert.Equal("v.1.0", options.VersionText.text);
        // Order matters here. Bloom is turned off first; one quality step then gives Very High and
        // turns bloom back on, and the next wraps to Low, which disables Beautify and shows bloom
        // OFF.
        Click(options, "AdjustBloom");
        Assert.Equal(0, PlayerPrefs.GetInt("Bloom"));
        Assert.False(beautify.bloom);
        Click(options, "AdjustQuality");
        Assert.Equal("Very High", options.QualityText.text);
        Assert.True(beautify.bloom);
        Click(options, "AdjustQuality");
        Assert.Equal("Low", options.QualityText.text);
        Assert.False(beautify.enabled);
        Assert.Equal("OFF", options.BloomToggleText.text);
        // The music, sound and vibrate handlers write 0 or 1 to their PlayerPrefs keys, and move
        // type 1 shows the Dpad.
        Click(options, "ToggleMusic");
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        Click(options, "ToggleSoundFx");
        Assert.Equal("OFF", options.SoundFxToggleText.text);
        Click(options, "AdjustVibrate");
        Assert.Equal(1, PlayerPrefs.GetInt("Vibrate"));
        Click(options, "AdjustMoveType");
        Assert.Equal(1, PlayerPrefs.GetInt("MoveType"));
        Assert.True(LoadingManager.Inst.Dpad.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheSavedOptionsApplyWhenTheGameStartsAgain()
    {
        // The same temporary prefs file goes to both Start calls, so the second start reads what
        // the first wrote. The file is deleted only after the second Start.
        string save = System.IO.Path.GetTempFileName();
        Start("Shell", null, save);
        var options = ShellManager.Inst.Shell_Options;
        // Two quality steps reach Low, stored as status 1. The music and sound toggles leave the
        // playlists muted and the Player, Game and UI groups muted.
        Click(options, "AdjustQuality");
        Click(options, "AdjustQuality");
        Click(options, "ToggleMusic");
        Click(options, "ToggleSoundFx");
        Start("Shell", null, save);
        System.IO.File.Delete(save);
        Assert.Equal("Low", ShellManager.Inst.Shell_Options.QualityText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("QualityStatus"));
        Assert.False(Find<BeautifyEffect.Beautify>().bloom);
        Assert.False(Find<BeautifyEffect.Beautify>().enabled);
        Assert.True(DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted);
        Assert.Equal(new[] { "Player", "Game", "UI" }, DarkTonic.MasterAudio.MasterAudio.muted);
    }

    [Fact]
    public void TheMuseumShowsAWorldChosenByItsColourCube()
    {
        // One level is saved with 3 stars, discovery 100 and 500 as its last value.
        // ShowCubeInfo(1) shows the red world, with discovery over eight levels at 100 / 8 = 12.5,
        // shown as 12%.
        Start("Shell", () => SaveManager.SetWorldData(1, 1, 2, 3, 100, 500));
        var museum = Find<ShellMuseum>();
        Click(museum, "ShowCubeInfo", 1);
        Assert.Equal("Red World", museum.InfoTitle.text);
        Assert.Equal("3", museum.WorldStarsTexts[1].text);
        Assert.Equal("12%", museum.DiscoverText.text);
        Assert.Equal("500<size=-0.2> pts</size>", museum.PointsText.text);
        Assert.True(museum.InfoAuraLock.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ResetAsksThenClearsTheSaveAndRebuildsTheShell()
    {
        // Stars, saved level 23 and data in two worlds make world 2's door open before the reset.
        Start("Shell", () =>
        {
            SaveManager.PlayerStarsSaved = 5;
            SaveManager.PlayerLevelSaved = 23;
            SaveManager.SetWorldData(1, 2, 2, 1);
            SaveManager.SetWorldData(2, 1, 1);
        });
        var door = Find<ShellLevelSelect>("World2Select").WorldDoor.GetComponent<Animator>();
        Assert.True(door.GetBool("isDoorOpen"));
        var stats = ShellManager.Inst.Shell_PlayerStats;
        Assert.Equal("5", stats.PlayerStars.text);
        // ResetPlayer only opens the confirm menu. Confirm(true) then clears the save: world 1
        // level 1 returns to state 1 and level 2 to 0, world 2's door closes, and the sign reads
        // Red 01.
        Click(stats, "ResetPlayer");
        Assert.True(stats.ConfirmMenu.activeSelf);
        Click(stats, "Confirm", true);
        Assert.Equal("0", stats.PlayerStars.text);
        Assert.Equal(0, SaveManager.GetLevelState(1, 2));
        Assert.Equal(1, SaveManager.GetLevelState(1, 1));
        Assert.Equal("0/8", Find<ShellLevelSelect>("World1Select").LevelStarText.text);
        Assert.False(door.GetBool("isDoorOpen"));
        Assert.Equal("Red 01", ShellManager.Inst.PlayFromLevelName.text);
        Assert.False(stats.ConfirmMenu.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheShopsWalkInTriggersSellUpgradesForPellets()
    {
        Start("Shell", () => SaveManager.PlayerPelletSaved = 200);
        // The first right walks into the first shop trigger. Three seconds let that purchase
        // finish, which takes 10 of the 200 pellets.
        Keys("right");
        EngineHost.Run(3f);
        Assert.Equal(1, SaveManager.PlayerAuraTimeLevelSaved);
        Assert.Equal(190, SaveManager.PlayerPelletSaved);
        // The next four triggers leave the aura time level at 0 and buy spin, colour and the
        // rainbow aura. The count ends at 100 pellets, and the overlay text matches.
        Keys("right", "right", "right", "right");
        Assert.Equal(0, SaveManager.PlayerAuraTimeLevelSaved);
        Assert.True(SaveManager.PlayerSpinOnSaved);
        Assert.True(Player.ObjectToSpin.GetComponent<ObjectSpin>().enabled);
        Assert.True(SaveManager.PlayerColorOnSaved);
        Assert.Equal(Player.AddColorMaterial.name, Player.playerShape.AddColorMeshes[0].material.name);
        Assert.True(SaveManager.RainbowAuraOnSaved);
        Assert.Equal(100, SaveManager.PlayerPelletSaved);
        Assert.Equal("100", ShellManager.Inst.Shell_Overlay.PelletCount.text);
        // ShowHelpScreen(true) opens the help screen.
        Click(ShellManager.Inst.Shell_Overlay, "ShowHelpScreen", true);
        Assert.True(ShellManager.Inst.Shell_Overlay.HelpScreen.activeSelf);
        NoErrors();
    }

    [Fact]
    public void ABoughtShapeReplacesThePlayersAndLoadsInLevels()
    {
        Start("Shell", () => SaveManager.PlayerPelletSaved = 200);
        // Six rights pass the shop's triggers to the sphere and leave 70 of 200 pellets. The
        // shop's second shape entry shows as owned and selected.
        Keys("right", "right", "right", "right", "right", "right");
        Assert.Equal(PlayerManager.PlayerShapes.Sphere, Player.playerShape.Shape);
        Assert.Equal((int)PlayerManager.PlayerShapes.Sphere, SaveManager.PlayerShapeSaved);
        Assert.Equal(70, SaveManager.PlayerPelletSaved);
        var sphere = ShellManager.Inst.Shell_Shop.PlayerShapes[1];
        Assert.True(sphere.OwnedParentObject.activeSelf);
        Assert.True(sphere.SelectedImage.gameObject.activeSelf);
        // GameManager.LoadScene and a two-second run load a level, and the player there must be a
        // sphere in both playerShape and PlayerShape.
        GameManager.Inst.LoadScene("World1_Level1");
        EngineHost.Run(2f);
        Assert.Equal(PlayerManager.PlayerShapes.Sphere, Player.playerShape.Shape);
        Assert.Equal(PlayerManager.PlayerShapes.Sphere, Player.PlayerShape);
        NoErrors();
    }

    [Fact]
    public void EscapeInTheShellQuits()
    {
        Start("Shell");
        // Escape in the shell sets QuitRequested on the host.
        Keys("esc");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TheShellElevatorLoadsTheSavedLevelWithinTheDemoCap()
    {
        // With no build type set in beforeLoad, saved level 35 loads World1_Level8.
        Start("Shell", () => SaveManager.PlayerLevelSaved = 35);
        Keys("up");
        EngineHost.Run(3f);
        Assert.Equal("World1_Level8", Scene);
    }

    [Fact]
    public void TheExitElevatorOfAWorldsLastLevelLeadsToTheShell()
    {
        Start("World1_Level8");
        ToEndStar();
        // The timer is read before PlayerExitMaze because the scene changes afterwards. The saved
        // total is compared to three decimals.
        float time = LevelManager.Inst.LevelTimer;
        Click(Player, "PlayerExitMaze");
        EngineHost.Run(4f);
        Assert.Equal("Shell", Scene);
        // The level's time is added once, by the level's exit.
        Assert.Equal(time, SaveManager.PlayerTimeSaved, 3);
    }

    [Fact]
    public void TheTutorialsElevatorLoadsItsSetWorldAndLevel()
    {
        Start("Tutorial");
        // Three ups in the tutorial reach its elevator, which loads World1_Level1 within three
        // seconds.
        Keys("up", "up", "up");
        EngineHost.Run(3f);
        Assert.Equal("World1_Level1", Scene);
    }
}
