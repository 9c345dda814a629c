/*
 * Drives the shell overlay: it toggles the help screen, hides the purchase screen at start and
 * shows the saved pellet count.
 */
using UnityEngine;
using TMPro;
using Sirenix.OdinInspector;

public class ShellOverlay : MonoBehaviour
{
    public GameObject HelpScreen;
    public GameObject HelpButton;
    public GameObject TutorialScreen;
    public ConfirmPurchase PurchaseScreen;
    public TMP_Text PelletCount;

    /// <summary>
    /// Odin inspector button that reruns Start from the editor.
    /// </summary>
    [Button("Set It Up!", ButtonHeight = 25)]
    public void SetItUp()
    {
        Start();
    }

    void Start()
    {
        ShowTutorial(true);
        PurchaseScreen.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Rewritten every frame, so spent or earned pellets show at once.
        PelletCount.text = SaveManager.PlayerPelletSaved.ToString();
    }

    public void ShowHelpScreen(bool doShow)
    {
        HelpButton.SetActive(!doShow);
        HelpScreen.SetActive(doShow);
    }

    public void ShowTutorial(bool doShow)
    {
    }

}
