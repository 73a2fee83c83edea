using UnityEngine;

/// <summary>
/// Follows the player horizontally only once they pass the camera's starting x, so the view never
/// scrolls left of where the level begins.
/// </summary>
public class CameraScript : MonoBehaviour
{

    public GameObject Player;
    public Vector3 StartPos;
    
    // Start is called before the first frame update
    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        // z is taken as 0 here; Update always places the camera at z -10.
        StartPos = new Vector3(transform.position.x, Player.transform.position.y, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (StartPos.x < Player.transform.position.x)
        {
            transform.position = new Vector3(Player.transform.position.x, Player.transform.position.y, -10);
            
        }
        else
        {
            transform.position = new Vector3(transform.position.x, Player.transform.position.y, -10);
        }
        
    }
}
