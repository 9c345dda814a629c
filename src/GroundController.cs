/*
 * A ground tile that snaps to a half-unit grid in the editor. Falling tiles drop when the player
 * touches them and reset after at most three seconds, through the animator's Fall flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



[ExecuteInEditMode]
public class GroundController : MonoBehaviour
{
	public enum GroundTypes { Standard, Falling, Color, Timed };

	public GroundTypes Type;

	public MeshRenderer GroundMesh;

	private float tileTotalFallTime = 3;

	private Animator anim;
	private float fallTime;

	private void Start()
	{
		if (Application.isPlaying)
		{
			if (gameObject.GetComponent<Animator>() != null)
			{
				anim = gameObject.GetComponent<Animator>();
			}
		}
	}
	private void Update()
	{
		if (!Application.isPlaying)
		{
			// Each axis rounds to the nearest 0.5, so 1.3 becomes 1.5.
			transform.localPosition = new Vector3(Mathf.RoundToInt(transform.localPosition.x / 0.5f) * 0.5f, Mathf.RoundToInt(transform.localPosition.y / 0.5f) * 0.5f, Mathf.RoundToInt(transform.localPosition.z / 0.5f) * 0.5f);
		}
	}
	public void ResetFallingTile(bool doDelay = false)
	{
		if (doDelay)
		{
			StopCoroutine("resetTile");
            fallTime = 0f;
			StartCoroutine("resetTile");
		}
		else
		{
			// anim is set only when an Animator exists, so this path needs one.
			anim.SetBool("Fall", false);
			fallTime = 0;
		}
	}
	IEnumerator resetTile()
	{
        // Fall is set before this starts, so the wait lasts until the flag clears or
        // tileTotalFallTime passes.
        while (anim.GetBool("Fall") && fallTime < tileTotalFallTime)
        {
            fallTime += Time.deltaTime;
            yield return null;
        }
        anim.SetBool("Fall", false);		
		fallTime = 0;
		yield return null;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (Type == GroundTypes.Falling && other.gameObject.tag == "PlayerCollision")
		{
			if (anim != null)
			{
				anim.SetBool("Fall", true);
				ResetFallingTile(true);
			}
		}
	}
}
