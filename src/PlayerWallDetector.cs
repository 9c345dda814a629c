/*
 * Each physics step, casts four 6-unit rays from this object (forward, back, right and left) and
 * asks any tagged wall they reach to highlight itself with MaterialToChangeTo and its colour id.
 * Nothing is cast in Shell levels. The colour id is looked up once in Start from
 * LevelManager.Inst, so that singleton must exist before this component starts.
 */
using UnityEngine;

public class PlayerWallDetector : MonoBehaviour {

	public Material MaterialToChangeTo;
	private RaycastHit hit;
	private WallController wallHit;
	/// <summary>
	/// Placeholder until Start replaces it with the id LevelManager returns for MaterialToChangeTo.
	/// </summary>
	private int MaterialId = 10;
	private LevelManager levelManager;
	private GameObject wallObject;

	void Start () {
		MaterialId = LevelManager.Inst.GetColorId(MaterialToChangeTo);
		levelManager = LevelManager.Inst;
	}
	
	void FixedUpdate()
	{
		if(levelManager.LevelType == LevelManager.LevelTypes.Shell) return;

		// The tag and WallController are read from the hit object's parent, so a hit on an
		// unparented object is skipped; WallHighlight ignores walls already highlighted, so
		// repeated hits on later steps change nothing.
		if (Physics.Raycast(transform.position, transform.forward, out hit, 6f) && hit.transform.parent != null)
		{
			wallObject = hit.transform.parent.gameObject;
			if (wallObject.tag == "Wall") {
				wallHit = wallObject.GetComponent<WallController>();
				if (wallHit != null) {
					wallHit.WallHighlight(MaterialToChangeTo, MaterialId, true);
				}
			}
		}
		if (Physics.Raycast(transform.position, -transform.forward, out hit, 6f) && hit.transform.parent != null)
		{
			wallObject = hit.transform.parent.gameObject;
			if (wallObject.tag == "Wall") {
				wallHit = wallObject.GetComponent<WallController>();
				if (wallHit != null) {
					wallHit.WallHighlight(MaterialToChangeTo, MaterialId, true);
				}
			}
		}
		if (Physics.Raycast(transform.position, transform.right, out hit, 6f) && hit.transform.parent != null)
		{
			wallObject = hit.transform.parent.gameObject;
			if (wallObject.tag == "Wall") {
				wallHit = wallObject.GetComponent<WallController>();
				if (wallHit != null) {
					wallHit.WallHighlight(MaterialToChangeTo, MaterialId, true);
				}
			}
		}
		if (Physics.Raycast(transform.position, -transform.right, out hit, 6f) && hit.transform.parent != null)
		{
			wallObject = hit.transform.parent.gameObject;
			if (wallObject.tag == "Wall") {
				wallHit = wallObject.GetComponent<WallController>();
				if (wallHit != null) {
					wallHit.WallHighlight(MaterialToChangeTo, MaterialId, true);
				}
			}
		}
	}

}
