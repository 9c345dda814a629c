/*
 * Stats screen that shows saved player totals and runs a two-step reset. ResetPlayer swaps in the
 * confirm menu. Confirm then either wipes progress through ConfirmResetPlayer or just returns to
 * the stats menu.
 */
using TMPro;
using UnityEngine;

public class ShellPlayerStats : ShellScreen
{
    public TMP_Text PlayerStars;
    public TMP_Text PlayerTime;
    public TMP_Text PlayerPellets;
    public TMP_Text PlayerAuras;
    public TMP_Text PlayerDeaths;
    public TMP_Text PlayerEnemies;

    public GameObject StatsMenu, ConfirmMenu;


    /// <summary>
    /// Refilled on every enable, so the figures are current each time the screen opens.
    /// </summary>
    private void OnEnable()
    {
        PlayerStars.text = SaveManager.PlayerStarsSaved.ToString();
        PlayerTime.text = SaveManager.PlayerTimeText;
        PlayerPellets.text = SaveManager.PlayerTotalPellets.ToString();
        PlayerAuras.text = SaveManager.PlayerAurasSaved.ToString();
        PlayerDeaths.text = SaveManager.PlayerDeathsSaved.ToString();
        PlayerEnemies.text = SaveManager.PlayerEnemiesSaved.ToString();

    }

    public void ResetPlayer()
    {
        ConfirmMenu.SetActive(true);
        StatsMenu.SetActive(false);
    }

    public void ConfirmResetPlayer()
    {
        // DeleteAll clears every PlayerPrefs key, including the options settings. It runs first so
        // every refresh below reads the cleared data.
        PlayerPrefs.DeleteAll();

        // Only active ShellLevelSelect objects are found and rebuilt.
        ShellLevelSelect[] levelSelects = FindObjectsOfType<ShellLevelSelect>();
        foreach(ShellLevelSelect level in levelSelects)
        {
            level.SetUpWorld();
        }

        PlayerStars.text = SaveManager.PlayerStarsSaved.ToString();
        PlayerPellets.text = SaveManager.PlayerTotalPellets.ToString();
        PlayerTime.text = SaveManager.PlayerTimeText;
        PlayerAuras.text = SaveManager.PlayerAurasSaved.ToString();
        PlayerDeaths.text = SaveManager.PlayerDeathsSaved.ToString();
        PlayerEnemies.text = SaveManager.PlayerEnemiesSaved.ToString();

        // Shop data and the continue area are reset last, once the cleared save is in place.
        ShellManager.Inst.Shell_Shop.ResetShopData();

        ShellManager.Inst.SetUpContinue();
    }

    public void Confirm(bool doConfirm)
    {
        if (doConfirm)
        {
            ConfirmResetPlayer();
            ConfirmMenu.SetActive(false);
            StatsMenu.SetActive(true);
        }
        else
        {
            ConfirmMenu.SetActive(false);
            StatsMenu.SetActive(true);
        }
    }

}
