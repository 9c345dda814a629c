/*
 * Holds a heart's respawn time and its mesh, light and timer visuals; Unity adds a required
 * PathObject.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;

[RequireComponent(typeof(PathObject))]
public class HeartController : MonoBehaviour
{
	public float RespawnTime = 1;
	public GameObject HeartMesh;
	public Light HeartLight;
	public GameObject HeartTimerObj;
	public Image HeartTimerFill;

	void Start()
    {
	}
}
