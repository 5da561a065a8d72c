/*
 * Trigger volume in front of a path-following car. Contacts with stopping tags call AssertStop on
 * the parent PathFollower, and a non-npc car also sounds its horn. The collider is switched off
 * while the spawn_cars on dead reports dead.
 */
using UnityEngine;

public class car_obzor : MonoBehaviour
{
    public GameObject dead;
    private PathCreation.Examples.PathFollower follow;
    private AudioSource horn;
    private float hornUntil = -1f;
    private BoxCollider col;
    private spawn_cars deadInfo;

    void Start()
    {
        // cache parent components once instead of every trigger frame
        follow = GetComponentInParent<PathCreation.Examples.PathFollower>();
        horn = GetComponentInParent<AudioSource>();
        col = GetComponent<BoxCollider>();
        if (dead != null) deadInfo = dead.GetComponent<spawn_cars>();
    }

    void Update()
    {
        // Re-evaluated every frame, so the collider comes back once dead turns false.
        if (deadInfo != null && col != null) col.enabled = !deadInfo.dead;
        // The horn stays enabled for 0.6 s after the last honking contact. hornUntil starts at -1,
        // so a horn that is already enabled is turned off on the first frame.
        if (horn != null && horn.enabled && Time.time > hornUntil) horn.enabled = false;
    }
    void OnTriggerStay(Collider other)
    {
        if (follow == null) return;
        string otherTag = other.gameObject.tag;
        // NPC cars also stop for car_trigger, which non-npc cars ignore.
        bool stopTag = follow.npc
            ? (otherTag == "car_stop" || otherTag == "Player" || otherTag == "car_trigger" || otherTag == "car_trigger_player")
            : (otherTag == "car_stop" || otherTag == "Player" || otherTag == "car_trigger_player");
        if (stopTag)
            follow.AssertStop();
        if (!follow.npc)
        {
            if (otherTag == "Player" || otherTag == "car_trigger_player")
            {
                if (horn != null) { horn.enabled = true; hornUntil = Time.time + 0.6f; }
            }
        }
    }
}
