using UnityEngine;

/// <summary>
/// Boss placeholder with no behaviour yet.
/// </summary>
public class EpicBoss : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
