/*
 * Shows step-by-step tutorial text in a top or bottom panel. TutorialIds, TutorialSubIds and
 * TutorialStrings are parallel lists matched by index; ShowTutorial finds the entry for a level id
 * and step, writes its string to every text field and enables only the panel for the location.
 * showingSubId remembers the current step so ShowNextTutorial can ask for the following one.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUITutorial : MonoBehaviour
{
    /// <summary>
    /// Enum values index TutorialBase: Bottom is 0, Top is 1.
    /// </summary>
    public enum TutorialLocations {Bottom, Top}

    public TutorialLocations ScreenLocation;
    
    public GameObject[] TutorialBase;
    public UnityEngine.UI.Text[] TutorialText;

    public List<int> TutorialIds;
    public List<int> TutorialSubIds;
    public List<string> TutorialStrings;

    private int showingSubId = 1;

    private void Start()
    {
        // Make sure everything is off by default
        foreach (GameObject tutorial in TutorialBase)
        {
            tutorial.SetActive(false);
        }
        if (LevelManager.Inst.LevelType == LevelManager.LevelTypes.Tutorial)
        {
            ShowStartTutorial(LevelManager.Inst.LevelId);
        }
    }

    public void ShowStartTutorial(int levelId)
    {
        ShowTutorial(LevelManager.Inst.TutorialLoc, levelId);
    }

    public void ShowNextTutorial(TutorialLocations screenLoc)
    {
        // Find count of how many we have
        ShowTutorial(screenLoc, LevelManager.Inst.LevelId, showingSubId + 1);
    }

    public void ShowTutorialObject(bool doShow = true)
    {
        foreach(GameObject tutObj in TutorialBase)
            tutObj.SetActive(doShow);
    }

    public void ShowTutorial(TutorialLocations screenLoc, int id, int subId = 1)
    {
        showingSubId = subId;
        int whichArray = 0;
        bool foundTut = false;
        // The last match wins. With no match whichArray stays 0, so the first string is written
        // but the panel stays hidden. Ids [1,1,2] with steps [1,2,1] and a request for level 1
        // step 2 pick index 1.
        for (int i = 0; i < TutorialIds.Count; i++)
        {
            if (TutorialIds[i] == id && TutorialSubIds[i] == subId)
            {
                whichArray = i;
                foundTut = true;
            }
        }

        // Set the text
        foreach (UnityEngine.UI.Text text in TutorialText)
            text.text = TutorialStrings[whichArray];

        // Turn off prior screen
        foreach (GameObject tut in TutorialBase)
            tut.SetActive(false);

        // Show the correct section
        TutorialBase[(int)screenLoc].SetActive(foundTut);
    }
}
