/*
 * Handles two mission endpoints chosen by mission_number. While the player stays in the trigger,
 * mission 12 teleports them at once, while mission 11 waits until this object's dialog_system has
 * shown all its lines; both raise dialog_restart.restart and start a timed message. After more
 * than 5 seconds, mission 11 restores six cars to stored positions, mission 12 turns two cars, and
 * both clear the restart flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class reload_scene : MonoBehaviour
{
    public GameObject teleport_mission;
    public GameObject player;
    public GameObject text_mission11;
    public GameObject text_mission12;
    public int mission_number;
    public GameObject mis12_2;
    public GameObject warbase;
    private bool text_active;
    private float sec;
    public GameObject door_noactive;
    //car
    public Vector3 car1;
    public Vector3 car2;
    public Vector3 car3;
    public Vector3 car4;
    public Vector3 car5;
    public Vector3 car6;
    public GameObject car1_obj;
    public GameObject car2_obj;
    public GameObject car3_obj;
    public GameObject car4_obj;
    public GameObject car5_obj;
    public GameObject car6_obj;
    void Start()
    {
        text_mission11.SetActive(false);
        text_mission12.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        if (mission_number == 12)
        {
        // Rewritten every frame while the message is up: the first mission counter is held at 5,
        // mis12_2 is kept on and the warbase siren flag kept off.
        if(text_active == true)
            {
                mission_complete mis = FindObjectOfType<mission_complete>();
                mis.mis_complete1 = 5;
                mis12_2.SetActive(true);
                text_mission12.SetActive(true);
                warbase.GetComponent<mis_obj_activator>().sirena = false;
                sec = sec + Time.deltaTime;
            }
            else
            {
                sec = 0;
            }

            // Once sec passes 5 the flag drops, so sec returns to 0 next frame and this block runs
            // a single time. Yaw is forced to 90 on a copy of this object's euler angles.
            if (sec > 5)
            {
                text_active = false;
                dialog_restart.restart = false;
                Vector3 rot = transform.eulerAngles;
                rot.y = 90;
                car4_obj.transform.rotation = Quaternion.Euler(rot);
                car5_obj.transform.rotation = Quaternion.Euler(rot);
                text_mission12.SetActive(false);
            }
            
            
        }

        if (mission_number == 11)
        {
            if (text_active == true)
            {
                text_mission11.SetActive(true);
                sec = sec + Time.deltaTime;
            }
            else
            {
                text_mission11.SetActive(false);
                sec = 0;
            }

            // Also clears the chip flag and hides door_noactive, undoing what the trigger switched
            // on.
            if (sec > 5)
            {
                text_active = false;
                dialog_restart.restart = false;
                door_noactive.SetActive(false);
                mission_complete mis = FindObjectOfType<mission_complete>();
                mis.chip = false;
                car1_obj.transform.position = car1;
                car2_obj.transform.position = car2;
                car3_obj.transform.position = car3;
                car4_obj.transform.position = car4;
                car5_obj.transform.position = car5;
                car6_obj.transform.position = car6;
            }


        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            
            dialog_system dialog = GetComponent<dialog_system>();
            // Mission 11 needs the index exactly at message.Length; a value past the end does not
            // match.
            if ((mission_number == 11 && dialog.numberDialog == dialog.message.Length) || mission_number == 12)
            {
                dialog_restart.restart = true;
                player.transform.position = teleport_mission.transform.position;
                text_active = true;
            }
            if (mission_number == 11)
            {
                // The door is shown on every stay step for mission 11, even before the dialogue is
                // finished.
                door_noactive.SetActive(true);
            }

        }

        
    }

    
}
