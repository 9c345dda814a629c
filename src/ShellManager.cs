/*
 * Holds the shell scene's singleton, which gives other scripts access to its options, stats, shop
 * and overlay screens. It also themes the continue area after the saved level. SetUpContinue
 * colors the label, pillars, walls and ground to that level's world. It runs on Start and runs
 * again after the stats reset.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShellManager : MonoBehaviour {
    //Singleton
    private static ShellManager _instance;
    public static ShellManager Inst { get { return _instance; } }

    public ShellOptions Shell_Options;
    public ShellPlayerStats Shell_PlayerStats;
    public ShellShop Shell_Shop;
    public ShellOverlay Shell_Overlay;

    public TMP_Text PlayFromLevelName;
    public GroundController Ground;
    public WallController[] PlayFromColorPillars;
    public WallController[] OuterColorPillars;
    public WallController[] OuterColorWalls;


    // Use this for initialization
    void Awake () {
        //set singleton
        if (_instance != null)
        {
            // A later copy destroys its whole GameObject and returns, so Inst keeps pointing at
            // the first instance.
            Destroy(this.gameObject);
            return;
        }
        else
            _instance = this;
    }

    void Start ()
    {
        SetUpContinue();
        LoadingManager.Inst.ShowExitButton(true);
    }

    public void SetUpContinue()
    {
        // The saved level packs world and level as world*10 + level. It is capped at 18 in Demo
        // builds, at DevBuildCap*10+8 in Dev builds (a cap of 3 gives 38) and at 98 otherwise. It
        // must be at least 10, because the world number minus one indexes AllWorldData.
        int playFromLevel = SaveManager.PlayerLevelSaved;
        if (GameManager.Inst.BuildType == GameManager.GameBuildTypes.Demo && playFromLevel > 18) playFromLevel = 18;
        else if (GameManager.Inst.BuildType == GameManager.GameBuildTypes.Dev && playFromLevel > (GameManager.Inst.DevBuildCap * 10) + 8) playFromLevel = (GameManager.Inst.DevBuildCap * 10) + 8;
        else if (playFromLevel > 98) playFromLevel = 98;

        // For example, 23 reads AllWorldData[1] for the color name and shows that name followed by
        // " 03".
        PlayFromLevelName.text = LevelManager.Inst.LevelColorNames[GameManager.Inst.AllWorldData[(playFromLevel / 10) - 1].ColorId] + " 0" + (playFromLevel - ((playFromLevel / 10) * 10));
        PlayFromLevelName.color = LevelManager.Inst.LevelFXColors[GameManager.Inst.AllWorldData[(playFromLevel / 10) - 1].ColorId];

        for (int ci = 0; ci < PlayFromColorPillars.Length; ci++)
        {
            PlayFromColorPillars[ci].SecondaryColor = GameManager.Inst.AllWorldData[(playFromLevel / 10) - 1].ColorId;
            PlayFromColorPillars[ci].UpdateColors(LevelManager.Inst.AllColorMaterials[PlayFromColorPillars[ci].SecondaryColor], 2);
        }
        for (int ci = 0; ci < OuterColorPillars.Length; ci++)
        {
            OuterColorPillars[ci].ObjectColor = GameManager.Inst.AllWorldData[(playFromLevel / 10) - 1].ColorId;
            OuterColorPillars[ci].UpdateColors(LevelManager.Inst.AllColorMaterials[OuterColorPillars[ci].ObjectColor], 1);
        }
        for (int ci = 0; ci < OuterColorWalls.Length; ci++)
        {
            OuterColorWalls[ci].WallHighlight(LevelManager.Inst.AllColorMaterials[GameManager.Inst.AllWorldData[(playFromLevel / 10) - 1].ColorId], GameManager.Inst.AllWorldData[(playFromLevel / 10) - 1].ColorId, true);
        }
        // The path is "GroundColors/Ground_" plus the color name, so each color needs a matching
        // material there.
        Ground.GroundMesh.material = Resources.Load("GroundColors/Ground_" + LevelManager.Inst.LevelColorNames[GameManager.Inst.AllWorldData[(playFromLevel / 10)-1].ColorId], typeof(Material)) as Material;

        Ground.GroundMesh.GetComponent<GroundTextureTile>().SetGroundTile();

    }
}
