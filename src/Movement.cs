/*
 * Drives the player from input: Update calls Move for horizontal speed, then Jump, then limits
 * falling and picks idle or falling sprites, while coroutines step the walk and jump animations.
 * Trigger contacts clear the jump flag. Touching a TowerEnd trigger freezes and hides the player
 * and fires a particle burst aimed at goToPos. Two seconds later it loads the scene chosen by
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Movement : MonoBehaviour
{

    /// <summary>
    /// Soft fall limit: while vertical velocity is below this, Update adds 1 to it each frame
    /// instead of clamping.
    /// </summary>
    private float FallSpd = -19;

    /// <summary>
    /// Guard for WalkCycle: Move starts the coroutine every frame, but only one run at a time gets
    /// past the check, so frames advance at most once per 0.1 seconds.
    /// </summary>
    private bool hold = true;
    Vector3 i;
    Vector3 j;


    //which level the player is on
    public int level;
    //makes the player move faster
    public float speed;
    //for controling the speed limit
    public float topSpd;
    //makes the player jump higher
    public float JumpSpd;
    //if the player sort of has double jump
    public bool jumped;

    //animations
    public Sprite[] walkcycle;
    public Sprite[] jumpcycle;
    public Sprite defaultspr;
    private int currentframe;
    //particles
    public GameObject effects;

    public Vector3 goToPos;
    public float posY;

    private Ray ray;


    IEnumerator WalkCycle()
    {
        // A vertical velocity of exactly 0 is treated as standing, so no walk frames play in the
        // air.
        if (GetComponent<Rigidbody2D>().velocity.y == 0 && hold)
        {
            hold = false;
            yield return new WaitForSeconds(0.1f);
            GetComponent<SpriteRenderer>().sprite = walkcycle[currentframe];
            currentframe = currentframe + 1;
            if (currentframe >= walkcycle.Length)
            {
                currentframe = 0;
            }
            hold = true;

        }

    }

    IEnumerator JumpCycle()
    {
        // Needs at least two jump sprites: the first shows for 0.55 seconds, then the second.
        GetComponent<SpriteRenderer>().sprite = jumpcycle[0];
        yield return new WaitForSeconds(0.55f);
        GetComponent<SpriteRenderer>().sprite = jumpcycle[1];
    }

    void Move()
    {
        

        i = new Vector3(Input.GetAxisRaw("Horizontal"), 0, 0);
        // Velocity is set straight to speed, not added, and right input is ignored while x
        // velocity is above topSpd; with topSpd 5 and speed 7, the first frame sets 7 and later
        // frames skip this branch and keep 7.
        if (GetComponent<Rigidbody2D>().velocity.x <= topSpd && i == new Vector3(1, 0, 0))
        {


            if (i == new Vector3(1, 0, 0))
            {
                if (GetComponent<Rigidbody2D>().velocity.x < 0)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
                }
            }

                GetComponent<Rigidbody2D>().velocity = new Vector2(i.x * speed, GetComponent<Rigidbody2D>().velocity.y);
                transform.rotation = new Quaternion(0, 0, 0, 0);
                
            
            StartCoroutine("WalkCycle");
        }
        if (i == new Vector3(-1, 0, 0))
        {
            if (GetComponent<Rigidbody2D>().velocity.x >= -topSpd)
            {

                if (i == new Vector3(-1, 0, 0))
                {
                    if (GetComponent<Rigidbody2D>().velocity.x > 0)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
                    }
                }


                GetComponent<Rigidbody2D>().velocity = new Vector2(i.x * speed, GetComponent<Rigidbody2D>().velocity.y);
                transform.rotation = new Quaternion(0, -180, 0, 0);
                StartCoroutine("WalkCycle");
            }


                
        }
            if (i.x == 0)
            {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
           
            }
    }

    void Jump()
    {
        j = new Vector3(0, Input.GetAxisRaw("Jump"), 0);
        // jumped stays true until a trigger contact clears it, allowing one jump per landing;
        // JumpSpd is added to the current vertical velocity, so a jump taken while falling rises
        // less.
        if (!jumped && j == new Vector3(0, 1, 0))
        {
            jumped = true;
            GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity + new Vector2(0, JumpSpd);
            StartCoroutine("JumpCycle");

        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Any trigger except the wall and GameController tags counts as ground and re-enables
        // jumping.
        if (jumped && other.tag != "DarkWall" && other.tag != "LightWall" && other.tag != "GameController")
        {
            jumped = false;
        }
        // A hidden sprite means the player is dead, so touching the exit then is ignored.
        if(other.tag == "TowerEnd" && GetComponent<SpriteRenderer>().enabled)
        {
            GetComponent<Movement>().enabled = false;
            GetComponent<Rigidbody2D>().gravityScale = 0;
            GetComponent<Rigidbody2D>().velocity = new Vector3(0, 0, 0);
            ray = new Ray(transform.position, goToPos - transform.position);
            // The burst turns ten degrees per unit of height to goToPos, and its x particle
            // velocity is the normalised direction times the x distance times 1.5; an offset of
            // (4, 3) gives 30 degrees and 0.8 × 4 × 1.5 = 4.8.
            effects.transform.Rotate(0, 0, (goToPos.y - transform.position.y)*10);
            var vel = effects.GetComponent<ParticleSystem>().velocityOverLifetime;
            vel.x = ray.direction.x *   (goToPos.x - transform.position.x)*1.5f;
            effects.SetActive(true);
            GetComponent<SpriteRenderer>().enabled = false;
            StartCoroutine("waitScene");

        }
    }
    IEnumerator waitScene()
    {
        yield return new WaitForSeconds(2);
        string level2add = "null";
        // Levels 1 to 3 lead to the next level; 4 and any other value return to StartScene.
        if (level == 1)
        {
            level2add = "Level2";
        }
        else if (level == 2)
        {
            level2add = "Level3";
        }
        else if (level == 3)
        {
            level2add = "Level4";
        }
        else if (level == 4)
        {
            level2add = "StartScene";
        }
        else
        {
            level2add = "StartScene";
        }
        SceneManager.LoadScene(level2add);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (jumped && other.tag != "DarkWall" && other.tag != "LightWall" && other.tag != "GameController")
        {
            jumped = false;
        }


    }

    void Update()
    {
        
        Move();
        Jump();
        if (GetComponent<Rigidbody2D>().velocity.y < FallSpd)
        {
            GetComponent<Rigidbody2D>().velocity = GetComponent<Rigidbody2D>().velocity + new Vector2(0, 1);
        }
        if (GetComponent<Rigidbody2D>().velocity.x == 0)
        {
            if (GetComponent<Rigidbody2D>().velocity.y == 0)
            {
                // Standing still restarts the walk at its first frame.
                currentframe = 0;
                GetComponent<SpriteRenderer>().sprite = defaultspr;

            }
        }
        // Falling faster than 2 units per second shows the second jump sprite.
        if (GetComponent<Rigidbody2D>().velocity.y < -2)
        {
            GetComponent<SpriteRenderer>().sprite = jumpcycle[1];
        }

    }
}
