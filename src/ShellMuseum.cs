/*
 * Fills a museum info panel for one world when a color cube is chosen: the title and its color,
 * star progress, average discovery, total points, and whether the world's aura is unlocked.
 * ShowCubeInfo stores the cube id and maps it to a color material index. It then calls
 * UpdateWorldinfo, which reads both stored values.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShellMuseum : ShellScreen {

    public TMP_Text SelectACube;
    public Button[] ColorCubeButtons;
    public GameObject InfoPanel;
    public TMP_Text InfoTitle;
    public Image InfoAura;
    public GameObject InfoAuraLock;
    public GameObject InfoAuraSelect;
    public Image InfoAuraCheck;
    public Image WorldStarsIcon;
    public TMP_Text[] WorldStarsTexts;
    public TMP_Text DiscoverText;
    public TMP_Text PointsText;

    private Animator _anim;
    private int SelectedCubeId;
    private int SelectedCubeColor;

    /// <summary>
    /// Cube ids 1 to 8 map to these names, and each name must match a material name in
    /// AllColorMaterials.
    /// </summary>
    public enum WorldColors
    {
        Red=1,Orange,Yellow,Green,Teal,Blue,Purple,Pink
    }

    void Start()
    {
        // Without an Animator, _anim stays null and every animation call is skipped.
        if (GetComponent<Animator>() != null)
        {
            _anim = gameObject.GetComponent<Animator>();
            SetUpMuseum();
        }

    }

    public void SetUpMuseum()
    {
        if(_anim != null)
            _anim.SetBool("isActive", false);
    }

    public void ShowCubeInfo(int cubeID)
    {
        SelectedCubeId = cubeID;

        if (_anim != null)
            _anim.Play("MuseumSelect_InfoIn");

        // If no material name matches, SelectedCubeColor keeps its previous value.
        for(int i=0; i < LevelManager.Inst.AllColorMaterials.Count; i++)
        {
            if (LevelManager.Inst.AllColorMaterials[i].name == ((WorldColors)cubeID).ToString())
                SelectedCubeColor = i;
        }

        UpdateWorldinfo();
    }

    public void UpdateWorldinfo()
    {
        InfoTitle.text = LevelManager.Inst.AllColorMaterials[SelectedCubeColor].name + " World";
        InfoTitle.color = LevelManager.Inst.LevelFXColors[SelectedCubeColor];

        float starCount = 0;
        float starsEarned = 0;
        // Each level is worth three stars, and the icon fills to 95% at most; for example, 12 of
        // 24 stars gives 0.475.
        for(int j=0; j< GameManager.Inst.AllWorldData[SelectedCubeId-1].LevelInfoData.Length; j++)
        {
            starCount += 3;
            starsEarned += SaveManager.GetLevelStars(SelectedCubeId, j+1);
        }

        WorldStarsTexts[0].text = starCount.ToString();
        WorldStarsTexts[1].text = starsEarned.ToString();
        float calcStars = 0.95f * (starsEarned / starCount);

        WorldStarsIcon.fillAmount = calcStars;

        float discEarned = 0;
        for (int d = 1; d <= 8; d++)
        {
            discEarned += SaveManager.GetDiscovery(SelectedCubeId, d);

        }

        // Averages eight percentages; for example, four levels at 100 and four at 0 sum to 400,
        // which gives 50%.
        discEarned = (discEarned / 800) * 100;
        DiscoverText.text = Mathf.FloorToInt(discEarned).ToString() + "%";

        int pointsEarned = 0;
        // Points are saved as comma-separated integers and summed before formatting.
        string[] pointsData = SaveManager.SavedPointsData(SelectedCubeId).Split(',');
        for (int p = 0; p <pointsData.Length; p++)
        {
            pointsEarned += int.Parse(pointsData[p]);
        }

        PointsText.text = GameManager.Inst.GetPoints(pointsEarned) + "<size=-0.2> pts</size>";


        InfoAura.color = LevelManager.Inst.LevelFXColors[SelectedCubeColor];
        InfoAuraLock.SetActive(true);
        InfoAuraSelect.SetActive(false);
        // The aura select shows only when the average discovery reaches 100.
        if(discEarned >= 100)
        {
            InfoAuraLock.SetActive(false);
            InfoAuraSelect.SetActive(true);
        }

    }
    
}
