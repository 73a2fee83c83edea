/*
 * Makes an enemy patrol along x and kill the player on contact. It is active only in its own phase
 * of the day cycle, which it reads from the WaveChange on the light object. In the other phase its
 * collider is off and it turns gray and quiet, while a cycle change marks it slowed and keeps it
 * moving. A kill freezes and hides the player, and restart puts the player and camera back after
 * two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBehav : MonoBehaviour
{

    public GameObject Player;

    public GameObject effects;

    public GameObject light;

    private GameObject cam;

    private Color defaultc;

    private Vector3 camPos;

    /// <summary>
    /// Patrol direction, 1 for rightward and -1 for leftward; because it starts at 1, the first
    /// moving frame steps just past startPos.x and the enemy then turns back left.
    /// </summary>
    private int turn = 1;

    //if the enemy is noctural
    public bool Noctural;
    public bool slowed;
    
    //player start
    public Vector2 PlaySta;

    public Vector2 startPos;
    /// <summary>
    /// Left edge of the patrol, with startPos.x as the right edge; with startPos.x 5 and EndPos 2
    /// the enemy walks from 5 to just below 2 and back.
    /// </summary>
    public float EndPos;

    public float speed;
    
    // if the enemy as died
    public bool dead;

    public bool once = true;

    // Start is called before the first frame update
    void Start()
    {
        defaultc = GetComponent<SpriteRenderer>().color;
        cam = GameObject.FindGameObjectWithTag("MainCamera");
        // Recorded once so restart can return the camera to where it began.
        camPos = new Vector3(cam.transform.position.x, cam.transform.position.y, cam.transform.position.z);
        
        Player = GameObject.FindGameObjectWithTag("Player");
        PlaySta = new Vector2(Player.transform.position.x, Player.transform.position.y);
        
        startPos = new Vector2(transform.position.x, transform.position.y);
    }
   
    void OnTriggerEnter2D(Collider2D other)
    {
        // A hidden player sprite means the player is already dead or leaving, so another enemy
        // touching the player then does nothing; dead keeps this enemy from firing twice.
        if (other.tag == "Player" && !(dead) && Player.GetComponent<SpriteRenderer>().enabled)
        {
            dead = true;
            Player.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
            Player.GetComponent<SpriteRenderer>().enabled = false;
            Player.GetComponent<Movement>().enabled = false;
            effects.SetActive(true);
            Player.GetComponent<AudioSource>().Play();
            StartCoroutine("restart");
        }
    }
    // Update is called once per frame
    void Update()
    {
        //turn lights on and off
        if ((!light.GetComponent<WaveChange>().day && !Noctural || light.GetComponent<WaveChange>().day && Noctural) && !slowed)
        {
            //gray stops
            GetComponent<BoxCollider2D>().enabled = false;
            // Dormant look: gray, low-pitched and audible only within 3 units.
            GetComponent<SpriteRenderer>().color = new Color(0.68f, 0.68f, 0.68f);
            GetComponent<AudioSource>().pitch = 0.25f;
            GetComponent<AudioSource>().maxDistance = 3;
        } else if (!light.GetComponent<WaveChange>().day && Noctural && !GetComponent<BoxCollider2D>().enabled || (light.GetComponent<WaveChange>().day && !Noctural && !GetComponent<BoxCollider2D>().enabled) || slowed)
        {
            //show actions
            GetComponent<BoxCollider2D>().enabled = true;
            // Without slowed, this branch runs only once per switch, since it needs the collider
            // to be off; while slowed it runs every frame.
            GetComponent<SpriteRenderer>().color = new Color(defaultc.r, defaultc.g, defaultc.b);
            GetComponent<AudioSource>().pitch = 1f;
            GetComponent<AudioSource>().maxDistance = 15;
        }

        //check effects of wave and day cycle change
        if (light.GetComponent<WaveChange>().changing)
        {
            slowed = true;
            // Set after the phase branch, so during a change this pitch overrides the 1 set there.
            GetComponent<AudioSource>().pitch = 1.5f;
        }
        else if (!light.GetComponent<WaveChange>().changing)
        {
            slowed = false;
        }

            //move during daytime
        if (light.GetComponent<WaveChange>().day && !Noctural || slowed)
        {
            if(transform.position.x > startPos.x)
            {
                turn = -1;
            }else if(transform.position.x < EndPos)
            {
                turn = 1;
            }
            // When slowed, both this block and the night block run, so the enemy covers twice its
            // speed each frame.
            transform.position = transform.position + new Vector3(speed * turn * Time.deltaTime, 0 , 0);
        }


        //move during night
        if (!light.GetComponent<WaveChange>().day && Noctural || slowed)
        {
            if (transform.position.x > startPos.x)
            {
                turn = -1;
            }
            else if (transform.position.x < EndPos)
            {
                turn = 1;
            }
            transform.position = transform.position + new Vector3(speed * turn * Time.deltaTime, 0, 0);
        }
    }

    IEnumerator restart()
    {
        yield return new WaitForSeconds(2);
        // The player returns to where it stood when this enemy started, keeping its current z.
        Player.transform.position = new Vector3(PlaySta.x, PlaySta.y, Player.transform.position.z);
        effects.SetActive(false);
        Player.GetComponent<SpriteRenderer>().enabled = true;
        Player.GetComponent<Movement>().enabled = true;
        cam.transform.position = new Vector3(camPos.x, camPos.y, camPos.z);
        // Clearing dead re-arms this enemy's contact check.
        dead = false;

    }
}
