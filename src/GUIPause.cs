/*
 * Runs the pause room shown when the player pauses. Each time it is enabled it recolours the room
 * to the current world's colour (ground material, pillars, matching walls), fills either survival
 * or standard stats, and points the exit elevator at the current world. GUIHud.PauseButtonGo
 * activates it and stores pauseFromNodeId; MapScreen later places LevelManager's PlayerTemp object
 * at that node in PathManager's shared PathList, which Start extends with this room's own nodes.
 * ContinueGame undoes the pause: hud, pause button, hearts and Playing state.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class GUIPause : MonoBehaviour
{
    public GameObject MapMenu;

    public TMP_Text WorldName;

    [Sirenix.OdinInspector.TabGroup("Standard")]
    public GameObject StandardData;
    [Sirenix.OdinInspector.TabGroup("Standard")]
    public TMP_Text Percent;
    [Sirenix.OdinInspector.TabGroup("Standard")]
    public TMP_Text TimeText;

    [Sirenix.OdinInspector.TabGroup("Survival")]
    public GameObject SurvivalData;
    [Sirenix.OdinInspector.TabGroup("Survival")]
    public TMP_Text DistanceText;
    [Sirenix.OdinInspector.TabGroup("Survival")]
    public TMP_Text PelletCountText;

    public GroundController Ground;
    public WallController[] ColorPillars;
    public WallController[] WallsToColorMatch;
    public PathController StartNode;
    public ElevatorController ExitElevator;
    public ShellOptions OptionsBase;
    public PathController[] PathList;

    [HideInInspector]
    public int pauseFromNodeId;

    private UnityEngine.UI.Text fpsObject;
    private BeautifyEffect.Beautify beautifyObject;

   /// <summary>
   /// Reading ShowUI also shows the loading exit button as a side effect; setting it only toggles
   /// this object.
   /// </summary>
   public bool ShowUI
   {
       get
       {
            LoadingManager.Inst.ShowExitButton(true);
            return gameObject.activeSelf;
       }
       set { gameObject.SetActive(value); }
   }

    /// <summary>
    /// This room's nodes are appended to PathManager's list, so node ids taken from
    /// PathManager.currentPathNodeId index into the combined list.
    /// </summary>
    private void Start()
    {
        PathManager.Inst.PathList.AddRange(PathList);
        MapMenu.SetActive(false);
    }

    /// <summary>
    /// Runs on each activation, including the first one from HudManager.Start, so the text and
    /// colours reflect the level state at that moment.
    /// </summary>
    void OnEnable()
    {
        // Set up the first time we go into the menu
        LevelManager lm = LevelManager.Inst;

        // LevelWorldId is read as 1-based here: world 1 uses WorldColors[0].
        int colId = GameManager.Inst.WorldColors[(int)lm.LevelWorldId - 1];
        WorldName.color = lm.LevelFXColors[colId];

        // Set ground tiles to current map color
        Ground.GroundMesh.material = Resources.Load("GroundColors/Ground_" + lm.AllColorMaterials[colId].name, typeof(Material)) as Material;
        Ground.GroundMesh.GetComponent<GroundTextureTile>().SetGroundTile();

        // Make sure Debug timer is hidden
        PlayerManager.Inst.TimerText.gameObject.SetActive(false);

        // First the colors
        foreach (WallController wall in ColorPillars)
        {
            // Pillars take the world colour id as their secondary colour before their materials
            // are updated.
            wall.SecondaryColor = colId;
            wall.UpdateColors(lm.AllColorMaterials[colId], 2);
        }

        // Now walls tat match
        foreach (WallController wall in WallsToColorMatch)
        {
            // Only plain standard walls are highlighted; other wall types or settings keep their
            // colours.
            if (wall.WallType == WallController.WallTypes.Wall &&
                wall.WallSetting == WallController.WallSettings.Standard)
            {
                wall.WallHighlight(lm.AllColorMaterials[colId], LevelManager.Inst.GetColorId(lm.AllColorMaterials[colId]), true);
            }
        }

        // Info text
        if (LevelManager.Inst.LevelType == LevelManager.LevelTypes.Survival)
        {
            WorldName.text = lm.LevelColorNames[colId] + " Survival";
            StandardData.SetActive(false);
            SurvivalData.SetActive(true);

            PelletCountText.text = lm.DiscoverCount.ToString();
            // Distance is the player's z plus 6, rounded: z of 94.3 shows "100 M".
            DistanceText.text = Mathf.RoundToInt(PlayerManager.Inst.transform.position.z + 6f).ToString() + " M";
        }

        else
        {
            WorldName.text = lm.LevelColorNames[colId] + " World 0" + lm.LevelId;
            StandardData.SetActive(true);
            SurvivalData.SetActive(false);
            Percent.text = lm.DiscoverAmount.ToString() + "%";
            TimeText.text = lm.ConvertTimer();
        }

        // Elevator exit
        ExitElevator.LoadFromWorld = (int)lm.LevelWorldId;
    }

    private void Update()
    {
        // Keys only act while the map menu is open: X recentres the camera on PlayerTemp, B
        // returns to the pause screen.
        if (!MapMenu.activeSelf)
            return;

        if (Input.GetKeyDown(KeyCode.X))
        {
            ResetMapScreen();
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            MapScreen(false);
        }
    }


    #region Clicks
    //
    // Button Clicks
    //

    public void GoToMainMenu()
    {
        // Send us to the shell scene
        if (LoadingManager.Inst)
        {
            LoadingManager.Inst.LoadingScreen("Shell", (int)LevelManager.Inst.LevelWorldId);
        }
        else
            GameManager.Inst.LoadScene("Shell");
    }

    public void ContinueGame()
    {
        // Current timer and stats stay as they are; only UI and state return to play.
        ShowUI = false;
        LevelManager.Inst.LevelState = LevelManager.LevelStates.Playing;
        HudManager.Inst.ShowHud(true);
        LoadingManager.Inst.ShowExitButton(false);

        HudManager.Inst.GUIHud.PauseButton.SetActive(true);
        HudManager.Inst.GUIHud.HitPointsArea.SetActive(true);

        // Make sure timer is back on
        if (PlayerManager.Inst.currentColorId >= 0)
            PlayerManager.Inst.TimerText.gameObject.SetActive(true);
    }

    // Go to the map screen
    public void MapScreen(bool doShow)
    {
        MapMenu.SetActive(doShow);
        // The exit button shows on the pause screen and hides on the map.
        LoadingManager.Inst.ShowExitButton(!doShow);

        LevelManager.Inst.PlayerTemp.SetActive(doShow);
        // Map and Pause both hold the aura timer in GUIHud.AuraTimerGo, so switching between them
        // never resumes it.
        LevelManager.Inst.LevelState = (doShow) ? LevelManager.LevelStates.Map : LevelManager.LevelStates.Pause;
        if (doShow)
            LevelManager.Inst.PlayerTemp.transform.position = PathManager.Inst.PathList[HudManager.Inst.GUIPause.pauseFromNodeId].transform.position;

        // Safeguard in case the camera is null
        if (LevelManager.Inst.LevelMapCamera != null)
        {
            LevelManager.Inst.LevelMapCamera.gameObject.SetActive(doShow);
            LevelManager.Inst.LevelMapCamera.enabled = doShow;
        }
    }

    // Set map back to player's current position
    public void ResetMapScreen()
    {
        // Change to player's x and z
        Vector3 pos = LevelManager.Inst.PlayerTemp.transform.position;

        // Make sure y stays the same
        pos.y = LevelManager.Inst.LevelMapCamera.transform.position.y;
        // The camera keeps its height and takes x and z from PlayerTemp: PlayerTemp at (4,0,20)
        // with camera height 30 puts the camera at (4,30,20).
        LevelManager.Inst.LevelMapCamera.transform.position = pos;
    }

    #endregion

    private bool intToBool(int i)
    {
        // Any positive value is true; zero and negatives are false.
        return i > 0;
    }

    private int boolToInt(bool b)
    {
        return b ? 1 : 0;
    }
}
