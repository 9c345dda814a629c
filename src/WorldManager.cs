/*
 * Holds the start, common, special and star level sections plus a list of active ones; Start calls
 * SetUp, whose body is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour
{
    public LevelSection StartSection;
    public LevelSection[] CommonSections;
    public LevelSection[] SpecialSections;
    public LevelSection[] StarSections;
    public List<LevelSection> ActiveSections = new List<LevelSection>();

    void Start()
    {
        SetUp();
    }

    public void SetUp()
    {

    }
}
