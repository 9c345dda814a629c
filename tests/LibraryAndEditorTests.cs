/*
 * Checks the TextMeshPro input validators by feeding characters one at a time through Validate
 * with the text and caret passed by reference. The remaining tests call inspector button methods
 * by name with Click, switch EngineHost into edit mode to check ground snapping and scene-view
 * gizmos, and check that the shell overlay's setup hides the purchase screen.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// The input validators and the editor helpers.
/// </summary>
public class LibraryAndEditorTests
{
    [Fact]
    public void TheDigitValidatorTakesDigitsOnly()
    {
        var validator = new TMP_DigitValidator();
        string text = "";
        int pos = 0;
        // An accepted digit is returned and moves the caret to 1. A rejected letter returns the
        // zero char and leaves the caret where it was.
        Assert.Equal('7', validator.Validate(ref text, ref pos, '7'));
        Assert.Equal(1, pos);
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal(1, pos);
    }

    [Fact]
    public void ThePhoneValidatorBuildsTheMaskAsDigitsAreTyped()
    {
        var validator = new TMP_PhoneNumberValidator();
        string text = "";
        int pos = 0;
        // Ten digits build the mask "(123) 456-7890", leaving the caret at 14, the mask's full
        // length.
        foreach (char c in "1234567890")
            validator.Validate(ref text, ref pos, c);
        Assert.Equal("(123) 456-7890", text);
        Assert.Equal(14, pos);
        // Once the mask is full, a dash is refused, and another digit leaves the text unchanged.
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '-'));
        validator.Validate(ref text, ref pos, '1');
        Assert.Equal("(123) 456-7890", text);
    }

    [Fact]
    public void TheInspectorButtonsMoveThePlayerSetAurasAndRebuildLists()
    {
        Start("World1_Level1");
        // Each inspector button is called by name. The player moves to the entry at z = -4, the
        // end at z = 36 and the start at the origin, Pink is colour 7, and None is -1.
        Click(Player, "PlayerToEnter");
        Assert.Equal(new Vector3(0, 0, -4), Player.transform.position);
        Click(Player, "PlayerToEnd");
        Assert.Equal(new Vector3(0, 0, 36), Player.transform.position);
        Click(Player, "PlayerToStart");
        Assert.Equal(new Vector3(0, 0, 0), Player.transform.position);
        Click(Player, "SetPink");
        Assert.Equal(7, Player.currentColorId);
        Click(Player, "SetNone");
        Assert.Equal(-1, Player.currentColorId);
        Click(Player, "MoveCameraToMatchPlayer");
        Assert.Equal(0, Player.PlayerCamera.transform.position.x);
        var section = Find<LevelSection>();
        // Adds one path child to the section, then rebuilds the list, which must end up holding a
        // single entry.
        Obj(section, "Extra");
        Click(section, "UpdatePathList");
        Assert.Single(section.PathList);
        NoErrors();
    }

    static void Obj(Component parent, string name)
    {
        // The child gets both a PathObject and a PathController, with its pellet spawning turned
        // off.
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        g.AddComponent<PathObject>();
        g.AddComponent<PathController>().SpawnPellet = false;
    }

    [Fact]
    public void EditModeSnapsGroundTilesAndGizmosDraw()
    {
        Start("World1_Level1");
        EngineHost.DrawGizmos();
        var tile = Find<GroundController>("FallingTile");
        tile.transform.localPosition = new Vector3(0.3f, 0.1f, 20.7f);
        var texture = Find<GroundTextureTile>();
        texture.transform.localScale = new Vector3(2.4f, 1f, 3.6f);
        // In edit mode one step snaps the tile's position, for example (0.3, 0.1, 20.7) becomes
        // (0.5, 0, 20.5). It also rounds the texture's scale, so (2.4, 1, 3.6) becomes (2, 1, 4).
        EngineHost.Playing = false;
        EngineHost.Step();
        Assert.Equal(new Vector3(0.5f, 0f, 20.5f), tile.transform.localPosition);
        Assert.Equal(new Vector3(2f, 1f, 4f), texture.transform.localScale);
        NoErrors();
    }

    [Fact]
    public void TheSceneViewDrawsTheEditOnlyGizmos()
    {
        Start("Shell");
        Object.Destroy(Find<ShellActionTrigger>().GetComponent<BoxCollider>());
        EngineHost.Step();
        EngineHost.Playing = false;
        EngineHost.DrawGizmos();
        // The shop trigger's edit-only gizmo ran: it needs the BoxCollider just removed.
        Assert.Contains(EngineHost.Errors, e => e.Contains("ShellActionTrigger.OnDrawGizmos"));
    }

    [Fact]
    public void TheOverlaysSetItUpHidesThePurchaseScreen()
    {
        Start("Shell");
        var overlay = ShellManager.Inst.Shell_Overlay;
        // The purchase screen is shown first, so the check proves that SetItUp hides it.
        overlay.PurchaseScreen.gameObject.SetActive(true);
        Click(overlay, "SetItUp");
        Assert.False(overlay.PurchaseScreen.gameObject.activeSelf);
    }
}
