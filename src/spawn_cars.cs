/*
 * Holds a path-following car until its timer passes nextActionTime, then lets PathFollower drive
 * it; the timer runs only while the parent deactivator_npc is not deactivated. The child
 * "Vehicle2" is visible only while a "camera_on" collider overlaps, and that visibility also
 * switches the box collider. When dead is set, the child animator switches to dead_anim.
 */
using UnityEngine;
using PathCreation.Examples;

public class spawn_cars : MonoBehaviour
{
    public float nextActionTime;
    public bool dead;
    private bool started;
    public RuntimeAnimatorController dead_anim;
    public float timer;
    public bool activator;
   
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<PathFollower>().enabled = false;
        // The visible model appears only through OnTriggerStay.
        transform.Find("Vehicle2").gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        deactivator_npc deact = GetComponentInParent<deactivator_npc>();
        // started makes the start happen once; the check below also reads it.
        if (timer > nextActionTime && !started)
        {
            started = true;
            GetComponent<PathFollower>().enabled = true;
         }

      // After the start, a hidden model resets the car to kinematic, resumes path following and
      // clears dead.
      if(transform.Find("Vehicle2").gameObject.activeSelf == false && started == true)
        {
           gameObject.GetComponent<Rigidbody>().isKinematic = true;
            gameObject.GetComponent<PathFollower>().enabled = true;
            dead = false;
        }

        if (transform.Find("Vehicle2").gameObject.activeSelf == true)
        {
            gameObject.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            gameObject.GetComponent<BoxCollider>().enabled = false;
        }

        // For example, with nextActionTime 3 the car starts on the first frame after just over 3
        // seconds of non-deactivated time.
        if (deact.deactivation == false)
        {
            timer = timer + Time.deltaTime;
        }

        Animator anim = gameObject.GetComponentInChildren<Animator>();
        if (dead == true)
        {
           anim.runtimeAnimatorController = dead_anim;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "camera_on")
        {
            transform.Find("Vehicle2").gameObject.SetActive(true);

        }
        
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "camera_on")
        {
            transform.Find("Vehicle2").gameObject.SetActive(false);

        }
    }
   
}
