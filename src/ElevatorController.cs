/*
 * Drives an elevator trigger that either moves the player to another elevator, returns them to a
 * stored path node, or loads a level scene. When the player enters the trigger, OnTriggerEnter
 * picks the target world and level or teleport mode and starts the loadNextLevel coroutine. That
 * coroutine freezes player movement, plays the elevator cinematic and then teleports the player or
 * loads a scene. On a teleport the destination elevator turns off its own isAutomatic, reopens
 * both sets of doors and turns isAutomatic back on about two seconds later. The selectedWorld and
 * selectedLevel fields carry the scene choice from LoadLevelElevator into the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Sirenix.OdinInspector;
using LanvoRa;

[RequireComponent(typeof(PathObject))]
public class ElevatorController : MonoBehaviour
{
    /// <summary>
    /// Gates OnTriggerEnter: while false, neither the player nor a boss portal entering the trigger
    /// has any effect. SetToTeleportAccept clears it on the arrival elevator, and TurnAutoBackOn
    /// sets it again.
    /// </summary>
    public bool isAutomatic = true;
    public CinematicManager ElevatorCinematic;

    [TabGroup("Tabs", "Load Level")]
    public bool LoadIntoLevel;
    [TabGroup("Tabs", "Load Level")]
    public float LoadDelay = 1f;
    [TabGroup("Tabs", "Load Level")]
    public int LoadCustomWorld;
    [TabGroup("Tabs", "Load Level")]
    public int LoadCustomLevel;
    [TabGroup("Tabs", "Load Level")]
    public int LoadFromWorld;

    [TabGroup("Tabs", "Teleport")]
    public bool isTeleport;
    [TabGroup("Tabs", "Teleport")]
    public float TeleportDelay = 1f;
    [TabGroup("Tabs", "Teleport")]
    public ElevatorController TeleportTo;
    [TabGroup("Tabs", "Teleport")]
    public PathController PortalStartNode;

    /// <summary>
    /// Scene target read by loadNextLevel. LoadLevelElevator sets both fields before starting the
    /// coroutine, and the pair 0, 0 means go to the Shell scene instead of a level.
    /// </summary>
    private int selectedWorld = 1;
    private int selectedLevel = 1;

    /// <summary>
    /// Editor-only display of a teleport pair: a white line and 2-unit cubes join the two
    /// elevators, and a blue line and 3-unit cubes join their portal start nodes. The 0.2 and 0.4
    /// vertical offsets keep the two lines from overlapping. TeleportTo must also have its own
    /// PortalStartNode assigned.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (isTeleport && TeleportTo != null && PortalStartNode != null)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.position + new Vector3(0, 0.2f, 0), TeleportTo.transform.position + new Vector3(0, 0.2f, 0));
            Gizmos.DrawWireCube(transform.position, new Vector3(2, 2, 2));
            Gizmos.DrawWireCube(TeleportTo.transform.position, new Vector3(2, 2, 2));
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(PortalStartNode.transform.position, new Vector3(3, 3, 3));
            Gizmos.DrawWireCube(TeleportTo.PortalStartNode.transform.position, new Vector3(3, 3, 3));
            Gizmos.DrawLine(PortalStartNode.transform.position + new Vector3(0, 0.4f, 0), TeleportTo.PortalStartNode.transform.position + new Vector3(0, 0.4f, 0));
        }
    }

    public void PauseTimeline()
    {
        Debug.LogWarning("Pausing of Cinematic is not yet implemented.");
    }

    /// <summary>
    /// Started by name, so the caller can stop it with StopCoroutine by name. The 0.2 second wait
    /// runs after movement is frozen and before the cinematic starts.
    /// </summary>
    IEnumerator loadNextLevel()
    {
        PlayerManager.Inst.PlayerMovement = false;
        yield return new WaitForSeconds(0.2f);
        // ElevatorCinematic must be assigned. The cinematic is skipped only when its GameObject is
        // inactive.
        if (ElevatorCinematic.gameObject.activeSelf)
        {
            ElevatorCinematic.PlayCinematic("ElevatorStart");
        }
        if (isTeleport)
        {
            if (TeleportTo != null)
            {
                // Wakes the destination, closes its doors and starts its SetToTeleportAccept
                // routine, which runs on the destination before the player is moved there after
                // TeleportDelay.
                TeleportTo.gameObject.SetActive(true);
                TeleportTo.GetComponent<Animator>().Play("Elevator_DoorsClose");
                TeleportTo.SetToTeleportAccept();
                yield return new WaitForSeconds(TeleportDelay);
                PlayerManager.Inst.TeleportPlayer(TeleportTo.transform, false);
            }
            else
            {
                // With no destination elevator, the player goes back to the path node id held by
                // the pause GUI. After the move, the game resumes and the playerIsStuck flag that
                // OnTriggerEnter set is cleared.
                PathManager.Inst.currentPathNodeId = HudManager.Inst.GUIPause.pauseFromNodeId;
                PlayerManager.Inst.PlayerCamera.Play("Camera_Elevator_Intro");
                yield return new WaitForSeconds(TeleportDelay);
                PlayerManager.Inst.TeleportPlayer(PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].transform, true);
                HudManager.Inst.GUIPause.ContinueGame();
                PlayerManager.Inst.PlayerCamera.Play("Camera_Elevator_Out");
                PlayerManager.Inst.playerIsStuck = false;
            }
        }
        else if (LoadIntoLevel)
        {
            if(LevelManager.Inst.LevelState == LevelManager.LevelStates.Pause)
            {
                PlayerManager.Inst.PlayerCamera.Play("Camera_Elevator_Intro");
            }
            yield return new WaitForSeconds(LoadDelay);
            // Quit-to-shell case. LoadFromWorld goes to the loading screen, and a LevelQuit
            // analytics event is sent with the current world name and level number. LevelWorldId
            // is 1-based, hence the minus one when indexing AllWorldData.
            if (selectedWorld == 0 && selectedLevel == 0)
            {
				if (LoadingManager.Inst != null)
				{
					LoadingManager.Inst.LoadingScreen("Shell", LoadFromWorld);
				}
				else
				{
                	GameManager.Inst.LoadScene("Shell");
				}
				AnalyticsEvent.LevelQuit(GameManager.Inst.AllWorldData[(int)LevelManager.Inst.LevelWorldId-1].WorldName+" "+LevelManager.Inst.LevelId.ToString(), null);
				// ExitMaze has added the time of a level that ended; leaving from the pause room adds it here.
				if (LevelManager.Inst.LevelState != LevelManager.LevelStates.End)
					SaveManager.PlayerTimeSaved += LevelManager.Inst.LevelTimer;
			}
			else
			{
				// Scene names are built from the selection: world 2, level 3 gives
				// "World2_Level3". Without a LoadingManager, GameManager loads the scene directly.
				if (LevelManager.Inst.LevelState != LevelManager.LevelStates.End)
				{
					if (LoadingManager.Inst != null)
					{
						LoadingManager.Inst.LoadingScreen("World" + selectedWorld.ToString() + "_Level" + selectedLevel.ToString(), 0);
					}
					else
					{
                    	GameManager.Inst.LoadScene("World" + selectedWorld.ToString() + "_Level" + selectedLevel.ToString());
					}
				}
				else
				{
					if (LoadingManager.Inst != null)
					{
						LoadingManager.Inst.LoadingScreen("World" + selectedWorld.ToString() + "_Level" + selectedLevel.ToString(), 0);
					}
					else
					{
                    	GameManager.Inst.LoadScene("World" + selectedWorld.ToString() + "_Level" + selectedLevel.ToString());
					}
				}
			}
		}
    }

    /// <summary>
    /// Stores the target before starting the coroutine, because loadNextLevel only reads the fields
    /// after its first waits.
    /// </summary>
    public void LoadLevelElevator(int worldId, int levelId)
    {
        selectedWorld = worldId;
        selectedLevel = levelId;
        StartCoroutine("loadNextLevel");
    }

    public void ActivateElevator()
    {
        StartCoroutine("loadNextLevel");
    }

    /// <summary>
    /// With isPlayer false, only isAutomatic is cleared and nothing here turns it back on.
    /// </summary>
    public void SetToTeleportAccept(bool isPlayer = true)
    {
        isAutomatic = false;
        if (isPlayer)
        {
            StartCoroutine("TurnAutoBackOn");
        }
    }

    /// <summary>
    /// Runs on the arrival elevator and makes its PortalStartNode the current path node. After one
    /// second it opens its own doors and those of its own TeleportTo, which therefore must be set,
    /// and frees the player. After another second the trigger is live again, and in boss levels the
    /// node id is appended to the recording if one is running.
    /// </summary>
    IEnumerator TurnAutoBackOn()
    {
        PathManager.Inst.currentPathNodeId = PathManager.Inst.GetPathNodeId(PortalStartNode);
		yield return new WaitForSeconds(1f);
        gameObject.GetComponent<Animator>().Play("Elevator_DoorsOpen");
        TeleportTo.GetComponent<Animator>().Play("Elevator_DoorsOpen");
        PlayerManager.Inst.playerIsStuck = false;

        yield return new WaitForSeconds(1f);
        isAutomatic = true;
        if (LevelManager.Inst.LevelType == LevelManager.LevelTypes.Boss)
        {
            if (PathManager.Inst.isRecording)
            {
                PathManager.Inst.RecordedList.Add(PathManager.Inst.currentPathNodeId);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (isAutomatic)
        {
            if (other.tag == "PlayerCollision")
            {
                if (LoadIntoLevel)
                {
                    // With both fields 0, the level follows on from the current one. With
                    // LoadCustomWorld 0 and LoadCustomLevel 0 but LoadFromWorld set, the
                    // exact-load branch passes 0, 0, which reaches the Shell branch with
                    // LoadFromWorld.
                    if (LoadCustomWorld != 0 || LoadFromWorld != 0)
                    {
                        if (LoadCustomWorld == -1) //Select the next level in the World Order.
                        {
                            // The saved progress value packs world and level as tens and units. 34
                            // gives world 3, level 4. It is capped at 18 in demo builds, at
                            // DevBuildCap*10+8 in dev builds (cap 2 gives 28), and otherwise at
                            // 98, which gives world 9, level 8.
                            int worldLevelOrder = SaveManager.PlayerLevelSaved;
                            if (GameManager.Inst.BuildType == GameManager.GameBuildTypes.Demo && worldLevelOrder > 18)
                            {
                                worldLevelOrder = 18;
                            }
                            else if (GameManager.Inst.BuildType == GameManager.GameBuildTypes.Dev && worldLevelOrder > (GameManager.Inst.DevBuildCap * 10) + 8)
                            {
                                worldLevelOrder = (GameManager.Inst.DevBuildCap * 10) + 8;
                            }
                            else if (worldLevelOrder > 98)
                            {
                                worldLevelOrder = 98;
                            }
                            Debug.Log(((worldLevelOrder / 10)).ToString() + ", " + (worldLevelOrder - ((worldLevelOrder / 10) * 10)).ToString());
                            LoadLevelElevator(worldLevelOrder / 10, worldLevelOrder - ((worldLevelOrder / 10) * 10));
                        }
                        else //Load an exact world and level.
                        {
                            LoadLevelElevator(LoadCustomWorld, LoadCustomLevel);
                        }
                    }
                    else //Load next level, or main menu if it's the final level or the game is paused.
                    {
                        // If the game is paused or the next level number exceeds the world's
                        // count, the target becomes 0, 0. For example, with WorldCounts[1] at 8,
                        // level 8 of world 2 gives 9, which is more than 8.
                        int nextWorldId = (int)LevelManager.Inst.LevelWorldId;
                        int nextLevelId = (LevelManager.Inst.LevelId + 1);
                        if (LevelManager.Inst.LevelState == LevelManager.LevelStates.Pause || nextLevelId > GameManager.Inst.WorldCounts[nextWorldId - 1])
                        {
                            nextWorldId = 0;
                            nextLevelId = 0;
                        }

                        // Demo builds allow only world 1, and dev builds only worlds up to
                        // DevBuildCap. A target beyond that falls back to 0, 0.
                        if ((GameManager.Inst.BuildType == GameManager.GameBuildTypes.Demo && nextWorldId > 1) || (GameManager.Inst.BuildType == GameManager.GameBuildTypes.Dev && nextWorldId > GameManager.Inst.DevBuildCap))
                        {
                            LoadLevelElevator(0, 0);
                        }
                        else
                        {
                            LoadLevelElevator(nextWorldId, nextLevelId);
                        }
                    }
                }
                else
                {
                    if (isTeleport)
                    {
                        // Marks the player stuck until loadNextLevel or the destination's
                        // TurnAutoBackOn clears the flag.
                        PlayerManager.Inst.playerIsStuck = true;
                    }
                    ActivateElevator();
                }
            }
            if (other.tag == "BossPortalCollision")
            {
                Debug.Log("Boss Entering....." + gameObject.name);
                // Sends the boss to the destination elevator's portal start node, so TeleportTo
                // and its PortalStartNode must both be set.
                other.gameObject.GetComponent<BossPortalDetect>().TeleportBoss(TeleportTo.PortalStartNode);
            }
        }
	}
}
