using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorMach : MonoBehaviour
{
    public GameObject Door;

    public bool open;
    public float currentRot;
    public float turnRate;
    public float finalRot;

    private bool wait;

    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Each run adds one turnRate step after 0.01 seconds; the wait flag stops the coroutines
    /// Update starts every frame from all stepping at once.
    /// </summary>
    IEnumerator opening()
    {
        if (!wait)
        {
            wait = true;
            yield return new WaitForSeconds(0.01f);
            currentRot = currentRot + turnRate;
            
            // Once the summed steps exceed finalRot in magnitude, the door rotates the rest of the
            // way to finalRot and stops there.
            if (Mathf.Abs(finalRot) - Mathf.Abs(currentRot) < 0)
            {
                Door.transform.Rotate(0, 0, finalRot - (currentRot - turnRate));
                currentRot = finalRot;
            }
            else
            {
                Door.transform.Rotate(0, 0, turnRate);
            }
            wait = false;
        }
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player" && !(open))
        {
            // The trigger is shrunk on the first player contact; open being true blocks a second
            // halving.
            transform.localScale = new Vector3(0.3f, transform.localScale.y/2,1);
            open = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (currentRot != finalRot && open)
        {
            StartCoroutine("opening");
        }
    }
}
