using UnityEngine;

/// <summary>
/// Has no behaviour. Unity still calls the declared Update every frame.
/// </summary>
public class ShellMusic : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
