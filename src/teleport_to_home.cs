/*
 * Teleports the player to teleport_mission on entry, shows a message, and resets six cars to
 * stored positions with two of them turned to yaw 90. The reset runs once the message has been up
 * for more than one second, or on the next step after poscar is set. It runs in FixedUpdate, so
 * Time.deltaTime there is the fixed step.
 */
using UnityEngine;

public class teleport_to_home : MonoBehaviour
{
    public GameObject teleport_mission;
    public GameObject player;
    public GameObject text;
    public bool text_active;
    private float sec;
    public bool poscar;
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
        text.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (text_active == true)
        {
            text.SetActive(true);
            sec = sec + Time.deltaTime;
        }
        else
        {
            text.SetActive(false);
            sec = 0;
        }

        // With a 0.02 s fixed step this fires about 50 steps after entry; the flag then drops and
        // sec returns to 0 on the next step.
        if (sec > 1)
        {
            text_active = false;
            car1_obj.transform.position = car1;
            car2_obj.transform.position = car2;
            car3_obj.transform.position = car3;
            car4_obj.transform.position = car4;
            car5_obj.transform.position = car5;
            car6_obj.transform.position = car6;
            // Only the yaw of this object's euler angles is replaced.
            Vector3 rot = transform.eulerAngles;
            rot.y = 90;
            car4_obj.transform.rotation = Quaternion.Euler(rot);
            car5_obj.transform.rotation = Quaternion.Euler(rot);
        }
        if(poscar == true)
        {
            car1_obj.transform.position = car1;
            car2_obj.transform.position = car2;
            car3_obj.transform.position = car3;
            car4_obj.transform.position = car4;
            car5_obj.transform.position = car5;
            car6_obj.transform.position = car6;
            Vector3 rot = transform.eulerAngles;
            rot.y = 90;
            car4_obj.transform.rotation = Quaternion.Euler(rot);
            car5_obj.transform.rotation = Quaternion.Euler(rot);
            // Cleared after one reset, so setting poscar requests a single repositioning.
            poscar = false;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            
            player.transform.position = teleport_mission.transform.position;
            text_active = true;
            
        }
        
    }
}
