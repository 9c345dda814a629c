using UnityEngine;

/// <summary>
/// The walk-in shop, paid with the pellets to spend (SaveManager.PlayerPelletSaved). Upgrades are
/// saved and applied to the player at once; nothing is bought without enough pellets.
/// </summary>
public class ShellShop : MonoBehaviour
{
    public ShellPlayerShape[] PlayerShapes;

    void Start()
    {
        UpdateShapes();
    }

    /// <summary>
    /// Takes the cost from the pellets to spend; false when there are not enough.
    /// </summary>
    bool payPellets(int cost)
    {
        if (SaveManager.PlayerPelletSaved < cost)
        {
            Debug.Log("Not enough pellets: " + SaveManager.PlayerPelletSaved.ToString() + " of " + cost.ToString());
            return false;
        }
        SaveManager.PlayerPelletSaved -= cost;
        return true;
    }

    /// <summary>
    /// Raises the aura time level for the cost; false lowers it with no refund.
    /// </summary>
    public void AddTime(bool activate, int cost)
    {
        if (!activate)
        {
            if (SaveManager.PlayerAuraTimeLevelSaved > 0)
                SaveManager.PlayerAuraTimeLevelSaved--;
        }
        else if (payPellets(cost))
        {
            SaveManager.PlayerAuraTimeLevelSaved++;
        }
    }

    public void AddSpin(bool activate, int cost)
    {
        if (activate == SaveManager.PlayerSpinOnSaved || (activate && !payPellets(cost)))
            return;
        SaveManager.PlayerSpinOnSaved = activate;
        PlayerManager.Inst.SetPlayerSpin(activate);
    }

    public void AddColor(bool activate, int cost)
    {
        if (activate == SaveManager.PlayerColorOnSaved || (activate && !payPellets(cost)))
            return;
        SaveManager.PlayerColorOnSaved = activate;
        PlayerManager.Inst.SetPlayerColor(activate);
    }

    public void ActivateRainbowAura(bool activate, int cost)
    {
        if (activate == SaveManager.RainbowAuraOnSaved || (activate && !payPellets(cost)))
            return;
        SaveManager.RainbowAuraOnSaved = activate;
    }

    /// <summary>
    /// A shape is bought once, then selected for free. The Cube is owned from the start.
    /// </summary>
    public void UpdatePlayerShape(PlayerManager.PlayerShapes shape, int cost)
    {
        if (PlayerPrefs.GetInt("ShapeOwned_" + shape.ToString(), 0) == 0 && shape != PlayerManager.PlayerShapes.Cube)
        {
            if (!payPellets(cost))
                return;
            PlayerPrefs.SetInt("ShapeOwned_" + shape.ToString(), 1);
        }
        SaveManager.PlayerShapeSaved = (int)shape;
        PlayerManager.Inst.SetPlayerShape(shape);
        UpdateShapes();
    }

    /// <summary>
    /// Shows the shop and the player as the save says, after the save is cleared.
    /// </summary>
    public void ResetShopData()
    {
        UpdateShapes();
        if ((int)PlayerManager.Inst.PlayerShape != SaveManager.PlayerShapeSaved)
        {
            PlayerManager.Inst.SetPlayerShape((PlayerManager.PlayerShapes)SaveManager.PlayerShapeSaved);
        }
        PlayerManager.Inst.SetPlayerSpin(SaveManager.PlayerSpinOnSaved);
        PlayerManager.Inst.SetPlayerColor(SaveManager.PlayerColorOnSaved);
    }

    void UpdateShapes()
    {
        foreach (ShellPlayerShape entry in PlayerShapes)
        {
            bool owned = entry.Shape == PlayerManager.PlayerShapes.Cube || PlayerPrefs.GetInt("ShapeOwned_" + entry.Shape.ToString(), 0) == 1;
            entry.CostText.gameObject.SetActive(!owned);
            entry.OwnedParentObject.SetActive(owned);
            entry.SelectedImage.gameObject.SetActive((int)entry.Shape == SaveManager.PlayerShapeSaved);
        }
    }
}
