using UnityEngine;

/// <summary>
/// A section of the epic boss level, held by EpicBossController.
/// </summary>
public class BossLevelSection : MonoBehaviour
{
}
