/*
 * A child collider of a ring enemy that defeats the ring when the player touches it in the ring's
 * colour, and kills the player otherwise.
 */
using UnityEngine;

public class EnemyRingCollision : MonoBehaviour
{
	Animator _parentAnim;
	private void Awake()
	{
		GameObject currentGO = gameObject;
		// Climbs at most five levels toward the EnemyRing and caches its Animator, which is then
		// the only handle to the ring, so a ring without one always counts as a mismatch.
		for (int id = 0; id < 5; id++)
		{
			if (currentGO.GetComponent<EnemyRing>() != null)
			{
				_parentAnim = currentGO.GetComponent<Animator>();
			}
			else
			{
				currentGO = currentGO.transform.parent.gameObject;
			}
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "PlayerCollision")
		{
			if (_parentAnim != null && PlayerManager.Inst.currentColorId == _parentAnim.gameObject.GetComponent<EnemyRing>().ObjectColor)
			{
				_parentAnim.gameObject.GetComponent<EnemyRing>().DestroyEnemy();
			}
			else
			{
				PlayerManager.Inst.PlayerDie();
			}
		}
	}
}
