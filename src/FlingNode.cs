/*
 * A safe node that turns into a launcher when the player lands on it: a pointer sweeps back and
 * forth, and the player is flung with FlingPower. StartFlingMode(true) sets HUD, player and camera
 * state and starts the sweep. StartFlingMode(false) clears isFlinging, and the sweep coroutine
 * then hides the pointer and resets the camera zoom and launch button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlingNode : SafeNode
{
	public float RotationSpeed = 2f;
	public float RotationAngle = 90f;
	public float FlingPower = 20f;
	public bool flingPlayer;
	public bool ZoomOutCamera;
	public Transform PointerObject;

	public GameObject[] Arrows;
	public ParticleSystem[] ColorFx;

	[HideInInspector]
	public bool isFlinging;

	private bool rotDir = true;

	private void Start()
	{
		PointerObject.gameObject.SetActive(false);
	}
	private void Update()
	{
		// An inspector toggle that fires one fling and then resets itself.
		if (flingPlayer)
		{
			FlingPlayer();
			flingPlayer = false;
		}
	}
	public void UpdateFlingIcon()
	{
		for (int l = 0; l < Arrows.Length; l++)
		{
			Arrows[l].SetActive(false);
		}
		// Arrows needs three entries: an angle of 90 shows Arrows[1], above 100 shows Arrows[2],
		// and 50 or less shows Arrows[0].
		if (RotationAngle > 100)
		{
			Arrows[2].SetActive(true);
		}
		else if (RotationAngle > 50)
		{
			Arrows[1].SetActive(true);
		}
		else
		{
			Arrows[0].SetActive(true);
		}
	}
	public void StartFlingMode(bool doFling = true)
	{
		HudManager.Inst.GUIHud.SetFlingState(doFling);
		isFlinging = doFling;
		PointerObject.gameObject.SetActive(doFling);
		PlayerManager.Inst.PlayerFlingMode = doFling;
		PlayerManager.Inst.playerIsFlinging = false;
		PlayerManager.Inst.PlayerCamera.ZoomOut = ZoomOutCamera;
		if (LoadingManager.Inst != null)
			LoadingManager.Inst.ShowLaunchBtn();
		if (doFling)
		{
			StopAllCoroutines();
			StartCoroutine("activateShot");
		}
	}
	IEnumerator activateShot()
	{
		yield return null;
		while (isFlinging)
		{
			if (rotDir)
			{
				// The sweep runs at RotationSpeed × 100 degrees per second, so 2 gives 200.
				PointerObject.Rotate(new Vector3(0, RotationSpeed * Time.deltaTime * 100, 0));
				// Euler angles wrap to 0–360, so the range checks split them into one side (below
				// 180) and the other (above 180), giving a sweep of ±RotationAngle.
				if (PointerObject.localEulerAngles.y > RotationAngle && PointerObject.localEulerAngles.y < 180)
				{
					rotDir = false;
				}
			}
			else
			{
				PointerObject.Rotate(new Vector3(0, -RotationSpeed * Time.deltaTime * 100, 0));
				if (PointerObject.localEulerAngles.y < 360 - RotationAngle && PointerObject.localEulerAngles.y > 180)
				{
					rotDir = true;
				}
			}
			yield return null;
		}
		PointerObject.gameObject.SetActive(false);
		PlayerManager.Inst.PlayerCamera.ZoomOut = false;
		if (LoadingManager.Inst != null)
			LoadingManager.Inst.ShowLaunchBtn(false);
	}

	public void FlingPlayer()
	{
		PlayerManager.Inst.FlingPlayer(FlingPower);
	}
	public override void UpdateColor()
	{
		if (isActive)
		{
			SafeNodeIcon.material.SetColor("_TintColor", Color.white);
		} else
			SafeNodeIcon.material.SetColor("_TintColor", LevelManager.Inst.LevelFXColors[ObjectColor]);

		for (int fx = 0; fx < ColorFx.Length; fx++)
		{
			var main = ColorFx[fx].main;
			main.startColor = LevelManager.Inst.LevelFXColors[ObjectColor];
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "PlayerCollision")
		{
			if (!PlayerManager.Inst.isMoving)
			{
				// A stationary player is placed on the node before fling mode starts.
				PlayerManager.Inst.FlingLand(this);
			}
			StartFlingMode(true);
		}
	}
}
