/*
 * Coordinates the distance display on a set of camera objects carrying target_mission. Each frame,
 * block_car forces every display off and P toggles block_rasst. While the zone is not entered and
 * the player object is active, rasst mirrors the cameras' display flag; while the player object is
 * inactive, P sets both blocks and clears rasst.
 */
using UnityEngine;

/// <summary>
/// Destination selector: Return in this zone moves the target marker to vector_position and turns on
/// the distance display of every camera.
/// </summary>
public class target_menu : MonoBehaviour
{
    public GameObject target;
    public GameObject target_podsv;
    public GameObject player;
    private bool active;
    public bool rasst = true;
    public bool block_rasst;
    public bool block_car;
    public Vector3 vector_position;

    public GameObject[] cameras;
  
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Applied every frame while set, so no camera's display stays on until the branch below
        // clears block_car.
        if (block_car == true) //блокировка расстояния
        {
            foreach (GameObject obj in cameras)
            {
                target_mission trigg = obj.GetComponent<target_mission>();
                trigg.active_rasst = false;
            }
            
        }

        // P toggles block_rasst: one press sets it, the next press clears it.
        if (block_rasst == true)
        {
            if (Input.GetKeyDown("p"))
            {
                block_rasst = false;
            }
        }
        else
        {
            if (Input.GetKeyDown("p"))
            {
                block_rasst = true;
            }
        }

        // Runs after the toggle above in the same frame, so with the player inactive a P press
        // always ends with block_rasst set.
        if (!player.activeSelf && Input.GetKeyDown("p"))
        {
            block_rasst = true;
            rasst = false;
            block_car = true; //блокировка расстояния
        }

        if (active == true)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                // block_rasst is cleared so target_mission does not switch the displays off again;
                // the marker move repeats per camera with the same result.
                foreach (GameObject obj in cameras)
                {
                    target_mission trigg = obj.GetComponent<target_mission>();
                    block_rasst = false;
                    target.transform.position = vector_position;
                    trigg.active_rasst = true;
                }
                
            }
        }
        else
        {
            if (player.activeSelf)
            {
                foreach (GameObject obj in cameras)
                {
                    target_mission trigg = obj.GetComponent<target_mission>();
                    block_car = false;
                    // With several cameras, rasst ends up equal to the last camera's flag.
                    rasst = trigg.active_rasst;

                }
            }
        }

    }

    private void OnTriggerEnter(Collider other)
    {
      
        if (other.gameObject.tag == "Player_camera")
        {
            target_podsv.SetActive(true);
            active = true;
        }
        
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player_camera")
        {
            target_podsv.SetActive(false);
            active = false;
        }
    }
}
