/*
 * When the player enters the landing trigger, it turns the player's trail back on, optionally sets
 * the current path node, and sets whether the player can move. The landing can then hide an
 * ancestor object found by climbing up to five parents in search of an ElevatorController.
 */
using UnityEngine;

public class ElevatorLanding : MonoBehaviour
{
    public PathController SetPathObject;
    public bool PlayerMove;
    public bool HideAfterTrigger = true;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerCollision")
        {
            PlayerManager.Inst.TrailRender.enabled = true;
            Transform findElevator = this.transform.parent;
            // Stops at the first ancestor carrying an ElevatorController. This transform's parent
            // is the first one checked.
            for (int i = 0; i < 5; findElevator = findElevator.parent, i++)
            {
                if (findElevator.gameObject.GetComponent<ElevatorController>() != null)
                {
                    break;
                }
            }
            if (PathManager.Inst != null && SetPathObject != null)
            {
                PathManager.Inst.currentPathNodeId = PathManager.Inst.GetPathNodeId(SetPathObject);
            }
            PlayerManager.Inst.PlayerMovement = PlayerMove;
            if(HideAfterTrigger)
            {
                findElevator.gameObject.SetActive(false);
            }
        }
    }
}
