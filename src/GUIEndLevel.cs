using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// End-of-level results screen. Reveals each scoring row in turn, counts the points up, awards
/// stars, then saves the result and unlocks the next level.
/// </summary>
public class GUIEndLevel : MonoBehaviour
{
    public Image Background;
    public GameObject InfoArea;
    public TMP_Text TitleName;
    public Image TitleBreak;
    public GameObject StarsArea;
    public Image[] LevelStars;
    public ParticleSystem LevelStarFX;
    public Image[] DiscoverStars;
    public ParticleSystem DiscoverStarFX;
    public Image[] ScoreStars;
    public ParticleSystem ScoreStarFX;
    public GameObject CompleteArea;
    public TMP_Text CompletePoints;
    public Image[] CompleteStars;
    public GameObject TimeArea;
    public TMP_Text TimeLeftText;
    public Image[] TimeStars;
    public GameObject DiscoverArea;
    public TMP_Text PercentText;
    public Image[] PercentStars;
    public GameObject TotalScoreArea;
    public Image TotalScoreBreak;
    public TMP_Text TotalScoreText;
    public Image[] TotalScoreStars;
    public GameObject ButtonArea;
    public Button MainMenuBtn, NextBtn;

    private int _worldId, _levelId, _starsCollected;

    public bool ShowUI
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    /// <summary>
    /// The ids must be set before the coroutine starts, because ResetEndLevel and the save calls
    /// read them. The world id is used as a zero-based index here, while the level id is one-based.
    /// </summary>
    public void ShowEndLevel(int worldId, int levelId)
    {
        ShowUI = true;
        _worldId = worldId;
        _levelId = levelId;
            
        // The coroutine is started by name so it can be stopped by name. Calling this again while
        // it runs starts a second copy.
        StartCoroutine("AnimateEndLevel");
    }

    IEnumerator AnimateEndLevel()
    {
        ResetEndLevel();

        // This is for the total play time + modifiles
        float TotalStarPoints = GameManager.Inst.AllWorldData[_worldId].LevelInfoData[_levelId - 1].LevelPoints;

        // Wait 1 frame to let GM catch up
        yield return null;
      
        // OK - NOW WE DO THE FUN STUFF

        // -- Fade in Background
        Color clr = Background.color;
        // The alpha goes up by deltaTime each frame, so a background that starts fully transparent
        // fades in over about one second.
        while (clr.a < 1)
        {
            clr.a += Time.deltaTime;
            Background.color = clr;
            yield return null;
        }
        clr.a = 1;
        Background.color = clr;


        // -- Activate the Info Area
        InfoArea.SetActive(true);

        // -- Activate the Total Score FIRST - fade in Break
        TotalScoreArea.SetActive(true);
        clr = TotalScoreBreak.color;
        clr.a = 1;
        TotalScoreBreak.color = clr;

        // Delay then show STARS row
        yield return new WaitForSeconds(0.5f);
        StarsArea.SetActive(true);

        // Delay then show COMPLETE + Count Points + stars
        yield return new WaitForSeconds(0.5f);
        CompleteArea.SetActive(true);

        // Count da points!
        float count = 0, timeLeft = 0, totalPoints = 0;
        // Adds about the full level score per second, so the count takes roughly one second. If
        // LevelPoints is zero or negative, the loop never runs.
        while (count < LevelManager.Inst.LevelPoints)
        {
            // Rounding up adds at least one point a frame, so short frames still finish the count.
            count += Mathf.CeilToInt(LevelManager.Inst.LevelPoints * Time.deltaTime);
            // Set the points to the text area
            totalPoints = count;
            CompletePoints.text = GameManager.Inst.GetPoints((int)count) + "<size=" + (CompletePoints.fontSize / 2).ToString() + "> pts</size>";
            TotalScoreText.text = totalPoints.ToString() + "<size=" + (TotalScoreText.fontSize / 2).ToString() + "> pts</size>";
            ScoreStars[1].fillAmount = totalPoints / TotalStarPoints;
            yield return null;
        }
        // Just to be safe, make sure the text is accurate
        CompletePoints.text = GameManager.Inst.GetPoints(LevelManager.Inst.LevelPoints) + "<size=" + (CompletePoints.fontSize / 2).ToString() + "> pts</size>";
        totalPoints = LevelManager.Inst.LevelPoints;
        // This star is given for completing the level. ResetEndLevel clears the count, so a replay
        // counts from zero again.
        _starsCollected++;
        TotalScoreText.text = totalPoints.ToString() + "<size=" + (TotalScoreText.fontSize / 2).ToString() + "> pts</size>";
        // Show the 2nd star
        LevelStars[1].gameObject.SetActive(true);
        // Activate Stars
        CompleteStars[0].gameObject.SetActive(true);
        CompleteStars[1].gameObject.SetActive(true);
        // Star Bar
        ScoreStars[1].fillAmount = totalPoints / TotalStarPoints;
        LevelStarFX.Play();

        // Delay then show TIME
        yield return new WaitForSeconds(0.5f);
        TimeArea.SetActive(true);
        TimeLeftText.text = LevelManager.Inst.LevelTimer.ToString("f1");

        // Reset vars
        timeLeft = LevelManager.Inst.LevelTimer;
        // The time bonus is ten points per second left. For example, 12.3 s gives 123 points.
        count = Mathf.RoundToInt(LevelManager.Inst.LevelTimer * 10);
        int timerScore = 0;
        // Both the counter and the display drain in about one second. Whichever limit is reached
        // first ends the loop; with no time left it is skipped.
        while (timerScore <= count && timeLeft > 0)
        {
            timeLeft -= LevelManager.Inst.LevelTimer * Time.deltaTime;
            timerScore += Mathf.RoundToInt(count * Time.deltaTime);
            TimeLeftText.text = timeLeft.ToString("f1");
            TotalScoreText.text = (totalPoints + timerScore).ToString() + "<size=" + (TotalScoreText.fontSize / 2).ToString() + "> pts</size>";
            ScoreStars[1].fillAmount = (totalPoints + timerScore) / TotalStarPoints;
            yield return null;
        }
        // Just to be safe, show zeros here
        TimeLeftText.text = "00.0";
        // The exact bonus is added here, not the animated timerScore, so the total is not changed
        // by frame-rate rounding.
        totalPoints += count;
        TotalScoreText.text = totalPoints.ToString() + "<size=" + (TotalScoreText.fontSize / 2).ToString() + "> pts</size>";

        // Activate Stars
        TimeStars[0].gameObject.SetActive(true);
        TimeStars[1].gameObject.SetActive(true);
        // Star Bar
        ScoreStars[1].fillAmount = totalPoints / TotalStarPoints;

        // Delay then show DISCOVERY
        yield return new WaitForSeconds(0.5f);
        DiscoverArea.SetActive(true);
        // count is reused here as the animated percentage shown in the text.
        count = 0;
        // With a DiscoverAmount of zero the loop is skipped. The fill is then set to the exact
        // value just after.
        while (DiscoverStars[1].fillAmount < LevelManager.Inst.DiscoverAmount / 100f)
        {
            DiscoverStars[1].fillAmount += (LevelManager.Inst.DiscoverAmount / 100f) * Time.deltaTime;
            PercentText.text = count.ToString("f0") + "%";
            count += LevelManager.Inst.DiscoverAmount * Time.deltaTime;
            yield return null;
        }
        // Double-check values
        DiscoverStars[1].fillAmount = LevelManager.Inst.DiscoverAmount / 100f;
        PercentText.text = LevelManager.Inst.DiscoverAmount.ToString() + "%";

        int x = 1;
        // Only full discovery gives the discovery star. It also doubles the whole score so far,
        // completion points plus time bonus.
        if (LevelManager.Inst.DiscoverAmount >= 100)
        {
            // Out stars
            PercentStars[0].gameObject.SetActive(true);
            PercentStars[1].gameObject.SetActive(true);
            DiscoverStarFX.Play();
            _starsCollected++;
            // Double the score
            x = 2;
            totalPoints *= x;
            TotalScoreText.text = totalPoints.ToString() + "<size=" + (TotalScoreText.fontSize / 2).ToString() + "> pts</size>";
            ScoreStars[1].fillAmount = totalPoints / TotalStarPoints;

            // The score stars are only checked inside the full-discovery branch, so they can only
            // be earned with 100% discovery.
            if (totalPoints >= TotalStarPoints)
            {
                // Final Stars
                TotalScoreStars[0].gameObject.SetActive(true);
                TotalScoreStars[1].gameObject.SetActive(true);
                ScoreStarFX.Play();
                _starsCollected++;
            }
        }

        // Wait and show the Buttons
        yield return new WaitForSeconds(0.5f);       
        MainMenuBtn.gameObject.SetActive(true);
        NextBtn.gameObject.SetActive(true);
        ButtonArea.SetActive(true);

        // Save Modifiers
        SaveManager.SetWorldData((_worldId + 1), _levelId, 2, _starsCollected, LevelManager.Inst.DiscoverAmount, (int)totalPoints);
        // Unlock next level
        if ((_levelId + 1) <= 8)
            SaveManager.SetWorldData((_worldId + 1), (_levelId + 1), 1);
        Debug.Log("Points: " + LevelManager.Inst.LevelPoints.ToString() + " + " + (Mathf.RoundToInt(LevelManager.Inst.LevelTimer * 10)).ToString() + " * " + x.ToString() + " = " + totalPoints.ToString());
    }

    /// <summary>
    /// Hides every row and clears the stars and fills so the animation can be played again from a
    /// blank screen. This must run after _worldId and _levelId are set, because the title depends
    /// on them.
    /// </summary>
    public void ResetEndLevel()
    {
        // Dec alpha to 0
        Color clr = Background.color;
        clr.a = 0;
        Background.color = clr;

        // Fill World Completed UI
        TitleName.text = LevelManager.Inst.AllColorMaterials[GameManager.Inst.WorldColors[_worldId]].name + " 0" + _levelId.ToString();
        TitleName.color = LevelManager.Inst.LevelFXColors[GameManager.Inst.WorldColors[_worldId]];
        TitleBreak.color = LevelManager.Inst.LevelFXColors[GameManager.Inst.WorldColors[_worldId]];

        InfoArea.SetActive(false);

        // Fill Star Area
        _starsCollected = 0;
        LevelStars[1].gameObject.SetActive(false);
        DiscoverStars[1].fillAmount = 0;
        ScoreStars[1].fillAmount = 0;
        StarsArea.SetActive(false);

        // Fill Complete area
        CompletePoints.text = GameManager.Inst.GetPoints(LevelManager.Inst.LevelPoints);
        CompleteStars[0].gameObject.SetActive(false);
        CompleteStars[1].gameObject.SetActive(false);
        CompleteArea.SetActive(false);

        // Fill Time remaining
        TimeLeftText.text = LevelManager.Inst.LevelTimer.ToString("f1");
        TimeStars[0].gameObject.SetActive(false);
        TimeStars[1].gameObject.SetActive(false);
        TimeArea.SetActive(false);

        // Fill Discovery
        PercentText.text = LevelManager.Inst.DiscoverAmount.ToString() + "%";
        PercentStars[0].gameObject.SetActive(false);
        PercentStars[1].gameObject.SetActive(false);
        DiscoverArea.SetActive(false);

        // Fill Total Score
        TotalScoreText.text = "0<size=" + (CompletePoints.fontSize / 2).ToString() + "> pts</size>";
        clr = TotalScoreBreak.color;
        clr.a = 0;
        TotalScoreBreak.color = clr;
        TotalScoreArea.SetActive(false);
        TotalScoreStars[0].gameObject.SetActive(false);
        TotalScoreStars[1].gameObject.SetActive(false);

        // Hide Buttons
        MainMenuBtn.gameObject.SetActive(false);
        NextBtn.gameObject.SetActive(false);
        ButtonArea.SetActive(false);
    }

    public void GoToMainMenu()
    {
        // Send us to the shell scene
        if (LoadingManager.Inst != null)
        {
            LoadingManager.Inst.LoadingScreen("Shell", 0);
        }
        else
            GameManager.Inst.LoadScene("Shell");
    }

    public void GoToNextLevel()
    {
        // Load the next level
        if (LoadingManager.Inst != null)
        {
            // The scene name is built as "World{n}_Level{m}" from the level the exit opened,
            // PlayerLevelSaved = world * 10 + level.
            LoadingManager.Inst.LoadingScreen("World" + (SaveManager.PlayerLevelSaved / 10).ToString() + "_Level" +
                                              (SaveManager.PlayerLevelSaved % 10).ToString(), 0);
        }
        else
            GameManager.Inst.LoadScene("World" + (SaveManager.PlayerLevelSaved / 10).ToString() + "_Level" +
                                       (SaveManager.PlayerLevelSaved % 10).ToString());
    }

    public void ReplayAnimation()
    {
        StartCoroutine("AnimateEndLevel");
    }
}
