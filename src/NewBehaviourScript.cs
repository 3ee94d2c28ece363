using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Holds a Tilemap reference and does nothing else.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    // Start is called before the first frame update
    [SerializeField] Tilemap tiles;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
