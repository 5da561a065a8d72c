/*
 * Switches mySector on while a camera_on volume overlaps and off inside a deactivator volume, with
 * a timer that also opens a periodic forced-on window.
 */
using UnityEngine;

public class deactivator_npc : MonoBehaviour
{
    public GameObject mySector;
    public bool deactivation = true;
    public bool active;
    public bool active_prinud;
    public bool no_activator;
    float s;
    void Start()
    {
        // Random.Range with ints excludes the upper bound, so the timer starts anywhere from -5 to
        // 9.
        s = Random.Range(-5, 10);
    }

    void Update()
    {
        if (!no_activator)
        {
            s += Time.deltaTime;
        }
        // s counts up and forces the sector on from above 5 until above 8, then restarts at 0,
        // giving about 3 s on in every 8. A start at -5 waits 10 s for the first window.
        if (s > 5 && !no_activator)
        {
            active_prinud = true;
        }
        if (s > 8 && !no_activator)
        {
            active_prinud = false;
            s = 0;
        }

        if (active_prinud && !no_activator)
        { mySector.SetActive(true); }
    }
    void OnTriggerStay(Collider other)
    {
        // Ignored while the camera is in range or the forced window is open.
        if (other.gameObject.tag == "deactivator" && active == false && active_prinud == false)
        {
            deactivation = true;
            mySector.SetActive(false);
        }
        if (other.gameObject.tag == "camera_on")
        {
            active = true;
            deactivation = false;
            mySector.SetActive(true);
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "camera_on")
            active = false;
    }
}
