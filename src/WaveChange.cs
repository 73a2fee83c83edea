/*
 * Switches the scene between day and night, either when Q is released or in a continuous loop on
 * the start screen. Each switch starts the wait coroutine, which fades this sprite's alpha in five
 * sound-marked steps over two seconds and swaps which tagged wall set is active. The changing flag
 * is raised during the fade and read by other components, and hold blocks any new switch until
 * half a second after it ends. A switch begins only when the alpha sits exactly at 1 or 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

public class WaveChange : MonoBehaviour
{
    public bool day;

    public bool changing;
    //attached to the light on the face 
    public float transparent = 1;
    public bool hold = true;
    //if this is attached to the startscreen key
    public bool StartScreen;

    private float final;

    private GameObject[] dark;
    private GameObject[] light;

    //falling or growing
    private float fadeRate;

    // Start is called before the first frame update
    void Start()
    {
        // Both sets are captured once here, because FindGameObjectsWithTag skips inactive objects
        // and the light walls are hidden right after.
        dark = GameObject.FindGameObjectsWithTag("DarkWall");
        light = GameObject.FindGameObjectsWithTag("LightWall");
        foreach (GameObject i in light)
        {
            i.SetActive(false);
        }

    }

    IEnumerator wait()
    {
        changing = true;
        // Day to night multiplies 1 by 0.75 four times, reaching about 0.32 before snapping to 0;
        // night to day doubles 0.0425 to 0.085, 0.17, 0.34 and 0.68 before snapping to 1.
        transparent = transparent * fadeRate;
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transparent);
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(0.5f);
        transparent = transparent * fadeRate;
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transparent);
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(0.5f);
        transparent = transparent * fadeRate;
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transparent);
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(0.5f);
        transparent = transparent * fadeRate;

        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transparent);
        GetComponent<AudioSource>().Play();
        yield return new WaitForSeconds(0.5f);
        // Snapping to exactly 0 or 1 lets the equality checks in Update allow the next
        // switch.
        transparent = final;
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transparent);
        GetComponent<AudioSource>().Play();

        //turn off things that exyist only during cycle
        if (!day)
        {
            // Only the old phase's walls are removed here; Update already enabled the new phase's
            // walls, so both sets exist during the fade.
            foreach (GameObject i in dark)
            {
                i.SetActive(false);
            }

        }
        if (day)
        {
            foreach (GameObject i in light)
            {
                i.SetActive(false);
            }

        }




        changing = false;
        yield return new WaitForSeconds(0.5f);
        // The extra half second keeps a new switch from starting the moment the last one ends.
        hold = true;
    }

    private void Update()
    {
        if (StartScreen)
        {
            if (transparent == 1 && hold)
            {
                // Clearing hold first stops the Q checks below from starting a second switch in
                // the same frame.
                hold = false;
                fadeRate = 0.75f;
                final = 0;
                foreach (GameObject i in light)
                {
                    i.SetActive(true);
                }
                day = false;
                StartCoroutine("wait");

            }
            if (transparent == 0 && hold)
            {
                hold = false;
                // Starting above 0 gives the doubling something to grow, since 0 doubled stays 0.
                transparent = 0.0425f;
                fadeRate = 2f;
                final = 1;
                foreach (GameObject i in dark)
                {
                    i.SetActive(true);
                }
                day = true;
                StartCoroutine("wait");

            }
        }


        //day and night cycles
        if (Input.GetButtonUp("Q") && transparent == 1 && hold)
        {
            hold = false;
            fadeRate = 0.75f;
            final = 0;
            foreach (GameObject i in light)
            {
                i.SetActive(true);
            }
            day = false;
            StartCoroutine("wait");

        }
        if (Input.GetButtonUp("Q") && transparent == 0 && hold)
        {
            hold = false;
            transparent = 0.0425f;
            fadeRate = 2f;
            final = 1;
            foreach (GameObject i in dark)
            {
                i.SetActive(true);
            }
            day = true;
            StartCoroutine("wait");

        }
    }

    public void levelStart()
    {
        SceneManager.LoadScene("Level1");
    }

    public void Exit()
    {
        Application.Quit();
    }
}
