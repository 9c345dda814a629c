using UnityEngine;

/// <summary>
/// Holds the boss and its level sections; no behaviour yet.
/// </summary>
public class EpicBossController : MonoBehaviour
{
    [SerializeField]
    BossLevelSection[] levelSections;
    [SerializeField]
    EpicBoss epicBoss;


    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
