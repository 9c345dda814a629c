using UnityEngine;

/// <summary>
/// The boss an enemy belongs to (EnemyController.BossParent).
/// </summary>
public class BossController : MonoBehaviour
{
}
