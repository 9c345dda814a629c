/*
 * Keeps a ground tile on the grid in the editor and, in play mode, tiles its texture to match its
 * scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GroundTextureTile : MonoBehaviour
{
	public Vector2 Multipliers = Vector2.one;
	public float DefaultOffset = 0.5f;
	Material groundMaterial;
	public bool OffsetMaterial;

	void Start()
    {
		if (Application.isPlaying)
		{
			SetGroundTile();
		}
    }

    // Update is called once per frame
    void Update()
    {
        if (!Application.isPlaying)
		{
			// Position snaps to half units on x and z only, and scale snaps to whole units.
			transform.localPosition = new Vector3(Mathf.RoundToInt(transform.localPosition.x / 0.5f) * 0.5f, transform.localPosition.y, Mathf.RoundToInt(transform.localPosition.z / 0.5f) * 0.5f);
			transform.localScale = new Vector3(Mathf.RoundToInt(transform.localScale.x), Mathf.RoundToInt(transform.localScale.y), Mathf.RoundToInt(transform.localScale.z));
		}
    }

	public void SetGroundTile()
	{
		// Reading .material gives this renderer its own material instance, so other tiles are not
		// changed.
		groundMaterial = gameObject.GetComponent<MeshRenderer>().material;
		if (groundMaterial != null)
		{
			// The texture repeats once per two units of scale on x and y, times Multipliers, so
			// scale (4, 6) gives (2, 3).
			groundMaterial.SetTextureScale("_MainTex", new Vector2(transform.localScale.x/2, transform.localScale.y/2)*Multipliers);
			if (OffsetMaterial)
			{
				groundMaterial.SetTextureOffset("_MainTex", new Vector2(DefaultOffset, 0));
			}
			else
			groundMaterial.SetTextureOffset("_MainTex", new Vector2(0, 0));
		}
	}
}
