/*
 * Options screen that stores each setting in PlayerPrefs and applies it through QualitySettings,
 * the scene's Beautify effect or MasterAudio. SetUp runs on Start, shows the stored values as
 * ON/OFF text and writes some keys back. Each Adjust or Toggle method flips one key, updates its
 * label and applies the change. When a key is missing, Bloom, Music and SoundFx read as on, and
 * Vibrate and MoveType read as off.
 */
using UnityEngine;
using TMPro;
using BeautifyEffect;
using DarkTonic.MasterAudio;

public class ShellOptions : ShellScreen {

    public TMP_Text VersionText;
    public GameObject OptionsMenu;
    public TMP_Text MoveTypeText, VibrateToggleText, QualityText, BloomToggleText, MusicToggleText, SoundFxToggleText;

    Animator btnAnim;

    // Use this for initialization
    void Start()
    {
        SetUp();
    }
    

    /// <summary>
    /// Only the labels and stored keys change here; bloom, audio and the D-pad are not applied.
    /// </summary>
    public void SetUp()
    {
        VersionText.text = "v." + Application.version;
        OptionsMenu.SetActive(true);
        if (intToBool(PlayerPrefs.GetInt("Bloom", 1))) BloomToggleText.text = "ON";
        else BloomToggleText.text = "OFF";

        QualityText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
        PlayerPrefs.SetInt("QualityStatus", QualitySettings.GetQualityLevel());

        if (intToBool(PlayerPrefs.GetInt("Music", 1))) MusicToggleText.text = "ON";
        else MusicToggleText.text = "OFF";

        if (intToBool(PlayerPrefs.GetInt("SoundFx", 1))) SoundFxToggleText.text = "ON";
        else SoundFxToggleText.text = "OFF";

        // Vibrate is normalized to 0 or 1, and any positive value counts as on. MoveType counts as
        // on only when it is exactly 1, and any other value is rewritten as 0.
        if (intToBool(PlayerPrefs.GetInt("Vibrate", 0)))
        {
            VibrateToggleText.text = "ON";
            PlayerPrefs.SetInt("Vibrate", 1);
        }
        else
        {
            VibrateToggleText.text = "OFF";
            PlayerPrefs.SetInt("Vibrate", 0);
        }

        if (PlayerPrefs.GetInt("MoveType", 0) == 1)
        {
            MoveTypeText.text = "ON";
            PlayerPrefs.SetInt("MoveType", 1);
        }
        else
        {
            MoveTypeText.text = "OFF";
            PlayerPrefs.SetInt("MoveType", 0);
        }
    }

    /// <summary>
    /// The default 0 means off. Turning it on shows the on-screen D-pad through LoadingManager.
    /// </summary>
    public void AdjustMoveType()
    {
        int moveTypeToggle = 0;
        if (PlayerPrefs.GetInt("MoveType", 0) == 0)
        {
            moveTypeToggle = 1;
            MoveTypeText.text = "ON";
            LoadingManager.Inst.ShowDpad(true);
        }
        else
        {
            MoveTypeText.text = "OFF";
            LoadingManager.Inst.ShowDpad(false);
        }
        PlayerPrefs.SetInt("MoveType", moveTypeToggle);
    }

    public void AdjustVibrate()
    {
        int vibrateToggle = 1;
        if (intToBool(PlayerPrefs.GetInt("Vibrate", 0)))
        {
            vibrateToggle = 0;
            VibrateToggleText.text = "OFF";
        }
        else
            VibrateToggleText.text = "ON";

        PlayerPrefs.SetInt("Vibrate", vibrateToggle);
    }

    /// <summary>
    /// Steps the quality level up by one until it reaches 4, then wraps to 1, never 0. After a step
    /// up, a level above 1 enables Beautify and a level above 2 turns bloom on; for example, going
    /// from 2 to 3 turns bloom on. The wrap turns both off. A Beautify component must exist in the
    /// scene.
    /// </summary>
    public void AdjustQuality()
    {        
        if (QualitySettings.GetQualityLevel() < 4)
        {
            QualitySettings.SetQualityLevel(QualitySettings.GetQualityLevel()+1, true);
            if (QualitySettings.GetQualityLevel() > 1)
            {
                FindObjectOfType<Beautify>().enabled = true;
            }
            if (QualitySettings.GetQualityLevel() > 2)
            {
                FindObjectOfType<Beautify>().bloom = true;
                PlayerPrefs.SetInt("Bloom", 1);
                BloomToggleText.text = "ON";
            }
        }
        else
        {
            QualitySettings.SetQualityLevel(1, true);
            FindObjectOfType<Beautify>().bloom = false;
            FindObjectOfType<Beautify>().enabled = false;
            PlayerPrefs.SetInt("Bloom", 0);
            BloomToggleText.text = "OFF";
        }

        QualityText.text = QualitySettings.names[QualitySettings.GetQualityLevel()];
        PlayerPrefs.SetInt("QualityStatus", QualitySettings.GetQualityLevel());
    }

    /// <summary>
    /// Flips the Bloom key, which defaults to on, and sets Beautify's bloom to match.
    /// </summary>
    public void AdjustBloom()
    {
        int bloomToggle = 1;
        if (intToBool(PlayerPrefs.GetInt("Bloom", 1)))
        {
            bloomToggle = 0;
            BloomToggleText.text = "OFF";
        }
        else
            BloomToggleText.text = "ON";

        FindObjectOfType<Beautify>().bloom = intToBool(bloomToggle);
        PlayerPrefs.SetInt("Bloom", bloomToggle);


    }

    /// <summary>
    /// Turning music off both mutes and pauses every playlist, and turning it on reverses both.
    /// </summary>
    public void ToggleMusic()
    {
        int readMusic = 1;
        if (intToBool(PlayerPrefs.GetInt("Music", 1))){
            readMusic = 0;
            MusicToggleText.text = "OFF";
            MasterAudio.MuteAllPlaylists();
            MasterAudio.PauseAllPlaylists();
        }
        else { 
            MusicToggleText.text = "ON";
            MasterAudio.UnmuteAllPlaylists();
            MasterAudio.UnpauseAllPlaylists();
        }
        PlayerPrefs.SetInt("Music", readMusic);
    }

    /// <summary>
    /// Sound effects cover three buses, Player, Game and UI; music playlists are left alone.
    /// </summary>
    public void ToggleSoundFx()
    {
        int soundFxSetting = 1;
        if (intToBool(PlayerPrefs.GetInt("SoundFx", 1)))
        {
            soundFxSetting = 0;
            SoundFxToggleText.text = "OFF";
            MasterAudio.MuteBus("Player");
            MasterAudio.MuteBus("Game");
            MasterAudio.MuteBus("UI");
        }
        else
        {
            SoundFxToggleText.text = "ON";
            MasterAudio.UnmuteBus("Player", true);
            MasterAudio.UnmuteBus("Game", true);
            MasterAudio.UnmuteBus("UI", true);
        }
        PlayerPrefs.SetInt("SoundFx", soundFxSetting);
    }

    /// <summary>
    /// Any positive stored value counts as true.
    /// </summary>
    bool intToBool(int i)
    {
        return i > 0;
    }

    int boolToInt(bool b)
    {
        return b ? 1 : 0;
    }

}
