/*
 * Knocks a car off its path when its trigger enters a car_trigger_player or car_trigger_2 volume.
 * The parent Rigidbody stops being kinematic so physics moves the car, and the parent PathFollower
 * is disabled.
 */
using UnityEngine;

public class cars_hit : MonoBehaviour {
    public bool npc;
    void Start () {
		
	}
	
	void Update () {
		
	}
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "car_trigger_player")
        {
            // Non-npc cars react only while the static hit_detector.hit is set, and NPC cars only
            // while hit2 is set.
            if (hit_detector.hit == true&&npc == false)
            {
                gameObject.GetComponentInParent<Rigidbody>().isKinematic = false;
                gameObject.GetComponentInParent<PathCreation.Examples.PathFollower>().enabled = false;
            }
            if (hit_detector.hit2 == true && npc == true)
            {
                gameObject.GetComponentInParent<Rigidbody>().isKinematic = false;
                var follower = gameObject.GetComponentInParent<PathCreation.Examples.PathFollower>();
                // Marking spawn_cars dead also makes car_obzor switch off the car's front trigger.
                gameObject.GetComponentInParent<spawn_cars>().dead = true;
                follower.enabled = false;
            }
        }

        // car_trigger_2 knocks out NPC cars without checking either hit flag.
        if (other.gameObject.tag == "car_trigger_2"&&npc)
        {
            gameObject.GetComponentInParent<Rigidbody>().isKinematic = false;
            var follower = gameObject.GetComponentInParent<PathCreation.Examples.PathFollower>();
            gameObject.GetComponentInParent<spawn_cars>().dead = true;
            follower.enabled = false;
        }
    }
}
