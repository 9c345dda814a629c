/*
 * After StartDelay seconds, moves this object along z in its parent's space by MoveSpeed/10 each
 * frame until isMoving is cleared, and kills the player on contact.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveController : MonoBehaviour {
	
	public float MoveSpeed = 1f;
	public float StartDelay = 1f;
	public bool isMoving;

	// Use this for initialization
	void Start () {
		isMoving = true;
		StartCoroutine("moveWave");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	IEnumerator moveWave() {
		yield return new WaitForSeconds(StartDelay);
		while(isMoving) {
			// The step is per frame, not per second: MoveSpeed 1 at 60 fps covers 6 units a
			// second.
			transform.localPosition += (Vector3.forward * (MoveSpeed/10));
			yield return null;
		}
	}

	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "PlayerCollision") {
			PlayerManager.Inst.PlayerHunterDie();
		}
	}


}
