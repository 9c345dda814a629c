/*
 * Spins Spinner runes during play: a coroutine rotates the base by SpinSpeed and every ring by
 * RingSpeed once per frame until doSpinRune is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RuneObject : PathObject
{

	public enum RuneTypes { Collect, Spinner };
	public RuneTypes Type;
	public Transform RuneBase;
	public Transform[] RuneRings;
	public Vector3 SpinSpeed = new Vector3(0f, 1f, 0f);
	public Vector3 RingSpeed = new Vector3(0f, 0f, 1f);
	public bool doSpinRune;
	void Start() {
		if(Application.isPlaying) {
			if(Type == RuneTypes.Spinner) {
				doSpinRune = true;
				SpinRuneObjects();
			}
		}
	}

	public void SpinRuneObjects() {
		StartCoroutine("spinObjects");
	}

	IEnumerator spinObjects() {
		// Rotations are applied per frame, not scaled by Time.deltaTime, so the spin rate follows
		// the frame rate.
		while(doSpinRune) {
			RuneBase.Rotate(SpinSpeed);
			foreach(Transform ring in RuneRings) {
				ring.Rotate(RingSpeed);
			}
			yield return null;
		}
		yield return null;
	}
}
