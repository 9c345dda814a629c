using UnityEngine;

/// <summary>
/// On the boss's "BossPortalCollision" collider: a portal elevator sends the boss to its pair.
/// </summary>
public class BossPortalDetect : MonoBehaviour
{
    public void TeleportBoss(PathController node)
    {
        GetComponentInParent<BossController>().transform.position = node.transform.position;
    }
}
