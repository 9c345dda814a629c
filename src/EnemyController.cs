/*
 * An enemy whose behaviour branches on its Type. Spawners feed a looping stream of copies of one
 * enemy along a path, lasers fade and restore particle beams, and other enemies animate and swap
 * colours. SetUp resolves the start and alternate colour indices and then calls AnimateEnemy,
 * which may begin spawning and the colour-swapping loop, while SetColors pushes a colour index
 * into meshes, trails and particle effects. Contact with the player either defeats the enemy, when
 * colours match, or kills the player. Defeat stops every coroutine on this component first and
 * only then starts the delayed reset that Spawned and Laser enemies need.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : Enemy
{
	public enum SpawnerShapes { Straight, Lshape, Ushape, Circle }

	public Vector2Int EnemyArea = new Vector2Int(1, 1);
	public float AnimSpeed = 1;
	public float AnimLength = 1;
	public SpawnerShapes SpawnerShape = SpawnerShapes.Ushape;
	public GameObject[] ColorObjects;
	public bool HasABoss = false;
	public BossController BossParent;
	public bool ReverseDirection = false;
	public Enemy.RingTypes RingType;

	[Range(1, 6)]
	public int SpawnerDistance = 3;
	/// <summary>
	/// Seconds between spawner activations, and also the divisor for the copy count in SpawnEnemy.
	/// </summary>
	public float SpawnerTimer = 2;

	public bool OneWayLaser = true;

	public bool DelayStart;
	public float DelayTime;

	public bool DoCycleMaterial = true;
	public float AlternateSwapTime = 1;
	public Mesh[] MeshAlternates;
	public float[] SizeMultipliers;

	//SPAWNER ENEMIES
	public GameObject[] SpawnerBoxes;
	public GameObject SpawnedObject;
	/// <summary>
	/// Index 0 is SpawnedObject itself, followed by its clones; spawningEnemies walks this list in
	/// a ring.
	/// </summary>
	public List<GameObject> spawnedObjects = new List<GameObject>();

	//LASER ENEMIES
	public ParticleSystem[] LaserList;

	public Material AlternateMaterial;

	/// <summary>
	/// Indices into LevelManager's colour lists; cycleMaterial swaps ObjectColor between the two.
	/// </summary>
	int startColorId, alternateColorId;

	bool isDestroyed;

	private bool isSpawning;

	public override void SetUp()
	{
		// If no entry in AllColorMaterials equals AlternateMaterial, alternateColorId keeps its
		// default of 0, and if several match, the last one wins.
		startColorId = ObjectColor;
		for (int c = 0; c < LevelManager.Inst.AllColorMaterials.Count; c++)
		{
			if (LevelManager.Inst.AllColorMaterials[c] == AlternateMaterial)
			{
				alternateColorId = c;
			}
		}
		if (isActive)
		{
			AnimateEnemy();
		}
		SetColors(startColorId);
	}

	public void SetColors(int colorId)
	{
		LevelManager LM;
		// In edit mode LevelManager.Inst is not used, and the manager is found by searching the
		// scene instead.
		if (Application.isPlaying)
		{
			LM = LevelManager.Inst;
		}
		else
		{
			LM = FindObjectOfType<LevelManager>();
		}
		// colorId indexes three parallel lists, so each must have an entry at that index.
		Material MainColor = LM.AllColorMaterials[colorId];
		Color FXColor = LM.LevelFXColors[colorId];
		Material RingColor = LM.EnemyRingMaterials[colorId];
		if (Type == EnemyTypes.Spawner)
		{
			if (ColorObjects.Length > 0)
			{
				foreach (GameObject go in ColorObjects)
				{
					if (go != null)
						go.GetComponent<MeshRenderer>().material = MainColor;
				}
			}
			// Spawners also pass the colour on to their template enemy, which then applies it to
			// its own parts.
			SpawnedObject.GetComponent<EnemyController>().ObjectColor = colorId;
			SpawnedObject.GetComponent<EnemyController>().SetColors(colorId);
		}
		else if (Type == EnemyTypes.Ring || Type == EnemyTypes.Spinner)
		{
			if (EnemyMeshes.Length > 0)
			{
				foreach (GameObject go in EnemyMeshes)
				{
					// Only rings recolour these meshes, with the ring material; spinner meshes
					// keep theirs.
					if (Type == EnemyTypes.Ring)
					{
						go.GetComponent<MeshRenderer>().material = RingColor;
					}
				}
			}
			if (ColorObjects.Length > 0)
			{
				foreach (GameObject go in ColorObjects)
				{
					if (go != null)
						go.GetComponent<MeshRenderer>().material = MainColor;
				}
			}
		}
		else
		{
			if (EnemyMesh != null && EnemyMesh.GetComponent<MeshRenderer>() != null)
			{
				EnemyMesh.GetComponent<MeshRenderer>().material = MainColor;
			}
			if (ColorObjects.Length > 0)
			{
				foreach (GameObject go in ColorObjects)
				{
					if (go != null)
						go.GetComponent<MeshRenderer>().material = MainColor;
				}
			}
		}
		//change trail color
		if (TrailObject != null)
		{
			TrailObject.startColor = FXColor;
		}
		for (int emx = 0; emx < EnemyFX.Count; emx++)
		{
			ParticleSystem.MainModule main = EnemyFX[emx].main;
			main.startColor = FXColor;
		}
	}

	
	public void SpawnEnemy()
	{
		// The template starts at the first spawner box, and its path runs from that box through
		// this spawner's nodes to the second box, so SpawnerBoxes needs at least two entries.
		SpawnedObject.transform.position = SpawnerBoxes[0].transform.position;
		EnemyController eC = SpawnedObject.GetComponent<EnemyController>();
		eC.PathList.Clear();
		eC.PathList.Add(SpawnerBoxes[0].transform);
		foreach(Transform node in PathList)
		{
			eC.PathList.Add(node);
		}
		eC.PathList.Add(SpawnerBoxes[1].transform);
		eC.isActive = true;
		eC.isMoving = true;
		eC.EnemySpeed = EnemySpeed;
		eC.GetComponent<Collider>().enabled = true;
		spawnedObjects.Add(SpawnedObject);

		// The copy count is SpawnerDistance / SpawnerTimer in float division: distance 3 and timer
		// 2 give 1.5, so the loop runs for o = 0 and 1 and makes two clones, three objects in all.
		for (int o = 0; o< SpawnerDistance / SpawnerTimer; o++)
		{
			GameObject newE = Instantiate(spawnedObjects[0], SpawnerBoxes[0].transform.position, Quaternion.identity, transform);
			spawnedObjects.Add(newE);
			newE.GetComponent<EnemyController>().ObjectColor = ObjectColor;
			newE.GetComponent<EnemyController>().SetColors(ObjectColor);
			newE.transform.position = SpawnerBoxes[0].transform.position;
		}
		// Turning the template off and on re-runs its Unity disable and enable callbacks after its
		// path and flags have been set.
		spawnedObjects[0].SetActive(false);
		spawnedObjects[0].SetActive(true);
		// Stopping by name first keeps a second call from running two spawning loops at once.
		StopCoroutine("spawningEnemies");
		StartCoroutine("spawningEnemies");
	}
	private IEnumerator spawningEnemies()
	{
		isSpawning = true;
		float t = 0;
		// Index 0 is already active from SpawnEnemy, so the loop starts with the first clone;
		// every SpawnerTimer seconds it activates the next one and wraps to 0 after the last.
		int selectedId = 1;
		while (isSpawning)
		{
			while (t < SpawnerTimer)
			{
				t += Time.deltaTime;
				yield return null;
			}
			t = 0;
			spawnedObjects[selectedId].SetActive(true);
			selectedId += 1;
			if (selectedId >= spawnedObjects.Count)
			{
				selectedId = 0;
			}
			yield return null;
		}
	}

	public void LaserOff()
	{
		// A call with no argument binds to this overload and so fades the lasers rather than
		// hiding them.
		LaserOff(false);
	}
	public void LaserOff(bool isDestroyed = false)
	{
		// On defeat the beams vanish at once and return after two seconds; otherwise they fade out
		// briefly and come back.
		if (isDestroyed)
		{
			for (int l = 0; l < LaserList.Length; l++)
			{
				LaserList[l].gameObject.SetActive(false);
			}
			StartCoroutine("reactivateLaser");
		}
		else
		{
			StopCoroutine("turnDownLasers");
			StartCoroutine("turnDownLasers");
		}
	}
	/// <summary>
	/// After two seconds the laser's beams, meshes, active flag, box collider and animator are all
	/// restored.
	/// </summary>
	IEnumerator reactivateLaser()
	{
		yield return new WaitForSeconds(2);

		for (int l = 0; l < LaserList.Length; l++)
		{
			LaserList[l].gameObject.SetActive(true);
		}
		HideEnemyMeshes(false);
		isActive = true;
		gameObject.GetComponent<BoxCollider>().enabled = true;

		if (gameObject.GetComponent<Animator>() != null)
		{
			_anim.SetBool("isActive", true);
			gameObject.GetComponent<Animator>().speed = 1;
		}
	}

	IEnumerator turnDownLasers()
	{
		float t = 0;
		float fadeOffTime = 0.5f; //Time left on in seconds
		ParticleSystem.MainModule[] main = new ParticleSystem.MainModule[LaserList.Length];
		float[] startLifetimes = new float[LaserList.Length];
		
		for (int l = 0; l < LaserList.Length; l++)
		{
			main[l] = LaserList[l].main;
			// Every beam gets the same lifetime from SpawnerDistance: distance 3 gives (1.5 × 6 −
			// 1) / 2 / 10 = 0.4 seconds.
			startLifetimes[l] = (SpawnerDistance / 2f * 6f - 1) / 2 / 10f;
		}

		while (t < 1)
		{
			for (int l = 0; l < main.Length; l++)
			{
				main[l].startLifetime = Mathf.Lerp(startLifetimes[l], 0.0001f, t);
			}
			// t grows by deltaTime / 0.5, so the lifetime shrinks toward near zero over about half
			// a second.
			t += Time.deltaTime / fadeOffTime;
			yield return null;
		}
		for (int l = 0; l < main.Length; l++)
		{
			main[l].startLifetime = 0.0001f;
		}
		// Beams stay off for 0.3 seconds before the full lifetime is restored.
		yield return new WaitForSeconds(0.3f);
		for (int l = 0; l < main.Length; l++)
		{
			main[l].startLifetime = startLifetimes[l];
		}
	}

	public override void AnimateEnemy()
	{
		// With a delay the animator is set after DelayTime, and the colour-swap loop is not
		// started on this path.
		if (DelayStart)
		{
			StartCoroutine("_animateEnemy");
		}
		else
		{
			if (_anim != null)
			{
				_anim.SetBool("isActive", isActive);
				if (ReverseDirection)
				{
					_anim.SetFloat("Direction", -1);
				}
			}
			if (DoCycleMaterial)
			{
				CycleEnemyMaterial();
			}
		}
		// A spawner starts spawning at once, whether or not its start is delayed.
		if (Type == EnemyTypes.Spawner)
		{
			SpawnEnemy();
		}
	}
	IEnumerator _animateEnemy()
	{
		yield return new WaitForSeconds(DelayTime);
		if (_anim != null)
		{
			_anim.SetBool("isActive", isActive);
			if (ReverseDirection)
			{
				_anim.SetFloat("Direction", -1);
			}
		}
	}
	public void CycleEnemyMaterial()
	{
		StartCoroutine("cycleMaterial");
	}
	IEnumerator cycleMaterial()
	{
		bool isAlternate = false;
		// The flag is read only after each wait, so clearing DoCycleMaterial ends the loop after
		// the current wait.
		while (DoCycleMaterial)
		{
			yield return new WaitForSeconds(AlternateSwapTime);
			if (!isAlternate)
			{
				SetColors(alternateColorId);
				isAlternate = true;
				// ObjectColor follows the shown colour so OnTriggerEnter tests against what the
				// player sees.
				ObjectColor = alternateColorId;
			}
			else
			{
				SetColors(startColorId);
				isAlternate = false;
				ObjectColor = startColorId;
			}
		}
	}
	public void HideEnemyMeshes(bool doHide = true)
	{
		if (EnemyMesh != null)
		{
			// Spinners also turn the main mesh's collider off while hidden and back on when shown.
			if (Type == EnemyTypes.Spinner)
			{
				EnemyMesh.GetComponent<Collider>().enabled = !doHide;
			}
			EnemyMesh.SetActive(!doHide);
		}
		if (EnemyMeshes.Length > 0)
		{
			foreach(GameObject go in EnemyMeshes)
			{
				go.SetActive(!doHide);
			}
		}
	}
	public void DestroyEnemy()
	{
		// A sound source on the enemy takes priority, and the shared MasterAudio clip plays only
		// when there is none.
		if (gameObject.GetComponent<AudioSource>() != null)
		{
			gameObject.GetComponent<AudioSource>().Play();
		}
		else if (MasterAudio.Instance != null)
		{
			MasterAudio.PlaySoundAndForget("Enemy_Defeat");
		}
		GameManager.Inst.Vibrate();
		isActive = false;
		// Laser enemies keep their animator running; reactivateLaser later sets it active again.
		if (Type != EnemyTypes.Laser)
		{
			if (gameObject.GetComponent<Animator>() != null)
			{
				_anim.SetBool("isActive", false);
				gameObject.GetComponent<Animator>().speed = 0;
			}
		}
		HideEnemyMeshes();
		foreach (ParticleSystem fx in EnemyFX)
		{
			fx.Stop();
		}

		if (DefeatFX != null && DefeatFX.Count > 0)
		{
			foreach (ParticleSystem fx in DefeatFX)
			{
				fx.Play();
			}
		}
		SaveManager.PlayerEnemiesSaved += 1;
		LevelManager.Inst.EnemyDeaths += 1;

		// Every coroutine stops here, including spawning and colour cycling, so the delayed resets
		// below must start after this call or they would be stopped too.
		StopAllCoroutines();
		if (Type == EnemyTypes.Spawned)
		{
			StartCoroutine(delayDeactive());
		}
		if (Type == EnemyTypes.Laser)
		{
			LaserOff(true);
		}
	}
	/// <summary>
	/// After a second the spawned enemy returns to its first path node, shown and active again,
	/// then is switched off so the spawner loop can reactivate it.
	/// </summary>
	IEnumerator delayDeactive()
	{
		yield return new WaitForSeconds(1);
		transform.position = PathList[0].position;
		HideEnemyMeshes(false);
		isActive = true;
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Turns the collider off for half a second so the same contact does not trigger again at once.
	/// </summary>
	IEnumerator resetEnemyCollider()
	{
		if (gameObject.GetComponent<Collider>() != null)
		{
			gameObject.GetComponent<Collider>().enabled = false;
			yield return new WaitForSeconds(0.5f);
			gameObject.GetComponent<Collider>().enabled = true;
		}
		yield return null;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "PlayerCollision" && !PlayerManager.Inst.playerIsDead)
		{
			// The rainbow colour on the player, a matching colour, or the permanent aura all defeat the
			// enemy.
			if (PlayerManager.Inst.currentColorId == (int)LevelManager.LevelColors.Rainbow || ObjectColor == PlayerManager.Inst.currentColorId || ObjectColor == GameManager.Inst.PlayerPermAura)
			{
				// The box collider goes off before DestroyEnemy so further trigger contacts cannot
				// defeat it twice.
				gameObject.GetComponent<BoxCollider>().enabled = false;
				DestroyEnemy();
			}
			else
			{
				PlayerManager.Inst.PlayerDie();
				StartCoroutine("resetEnemyCollider");
			}
		}
	}
}
