/*
 * A trigger that, once an object tagged PlayerCollision enters it, asks LevelManager for another
 * section and then deactivates itself.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class LevelSectionSpawner : PathObject
{
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Something collided with LevelSectionSpawner");

        if (other.gameObject.CompareTag("PlayerCollision"))
        {
            Debug.Log("Collided object is player.");
            LevelManager.Inst.SpawnAnotherSection();
            gameObject.SetActive(false);
        }
    }
}
