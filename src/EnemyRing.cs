/*
 * A ring hazard that pulses in a loop: it optionally waits, turns its animator on and plays its
 * main effects for FxDuration, turns the animator off, optionally waits again, and repeats while
 * isActive is true. DestroyEnemy stops that loop, hides the main effects and plays the defeat
 * effects.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyRing : LevelObject
{
	public enum RingTypes { Full, Half, Quarter };
	public enum DelayTypes { Start, End, Both};
	public enum RingDirection { Up, Right, Down, Left };

	public RingTypes RingType;
	public RingDirection RingAlignment;

	public bool isActive = true;
	public bool DelayStart;
	public float DelayTimeStart;
	public bool DelayEnd;
	public float DelayTimeEnd;
	
	public ParticleSystem[] MainFx;
	public ParticleSystem[] DefeatFx;
	public ParticleSystem[] ChangeColorFx;
	public ParticleSystem[] ChangeFxTexture;
	public float FxDuration = 1;
	public Material[] FxMaterials;
	public Mesh[] ColliderMeshes;
	public GameObject ColliderObject;

	Animator _anim;

	void Awake()
	{
		//get components
		if (GetComponent<Animator>() != null)
		{
			_anim = GetComponent<Animator>();
		}
	}
	void Start()
	{
		// The pulse loop starts only in play mode.
		if (Application.isPlaying)
		{
			StartDelay();
		}
	}
	public void StartDelay()
	{
		StartCoroutine("DelayEffects");
	}
	IEnumerator DelayEffects()
	{
		if (DelayStart)
		{
			yield return new WaitForSeconds(DelayTimeStart);
		}
		if (_anim != null)
		{
			_anim.SetBool("isActive", true);
		}

		if (MainFx != null && MainFx.Length > 0)
		{
			for (int c = 0; c < MainFx.Length; c++)
			{
				MainFx[c].gameObject.SetActive(true);
				MainFx[c].Play();
			}
		}
		yield return new WaitForSeconds(FxDuration);
		if (_anim != null)
		{
			_anim.SetBool("isActive", false);
		}
		if (isActive)
		{
			if (DelayEnd)
			{
				yield return new WaitForSeconds(DelayTimeEnd);
			}
			// The loop repeats by starting a new coroutine, and clearing isActive ends it after
			// the current pulse.
			StartDelay();
		}
	}
	public void DestroyEnemy()
    {
		if (MasterAudio.Instance != null)
		{
			MasterAudio.PlaySoundAndForget("Enemy_Defeat");
		}
		// Stopping coroutines first halts the pulse loop so it cannot re-enable the main effects
		// after they are hidden.
		StopAllCoroutines();

		if (_anim != null)
		{
			_anim.SetBool("isActive", false);
		}
		if (MainFx != null && MainFx.Length > 0)
		{
			for (int c = 0; c < MainFx.Length; c++)
			{
				MainFx[c].gameObject.SetActive(false);
			}
		}
		if (DefeatFx != null && DefeatFx.Length > 0)
		{
			foreach (ParticleSystem fx in DefeatFx)
			{
				fx.Play();
			}
		}
		SaveManager.PlayerEnemiesSaved += 1;
	}
}
