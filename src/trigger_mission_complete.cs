/*
 * When the player enters, copies this trigger's configured progress values into the scene's
 * mission_complete component, saves the progress to PlayerPrefs and unlocks progress achievements.
 * While the player stays inside, a finish value of 1 or 2 loads the matching ending scene once
 * this object's dialog_system has shown all its lines.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SYMETIA;

public class trigger_mission_complete : MonoBehaviour
{
    public int mission_complete1;
    public int mission_complete2;
    public int mission_complete3;
    public int mis_complete1_1;
    public int finish;
    public bool shlem_complete;
    public bool chip_complete;
    public GameObject door_active;
    public bool mission_11;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            mission_complete mis = FindObjectOfType<mission_complete>();

                // Zero means leave unchanged, so one trigger can update just one counter and can
                // never set a counter back to 0.
                if (mission_complete1 != 0) { mis.mis_complete1 = mission_complete1; }

                if (mission_complete2 != 0) { mis.mis_complete2 = mission_complete2; }

                if (mission_complete3 != 0) { mis.mis_complete3 = mission_complete3; }

                if (shlem_complete == true)
                {
                    mis.shlem = true;
                }
                if (chip_complete == true)
                {
                    mis.chip = true;
                }
                // Only the value 1 is copied; other values are ignored.
                if (mis_complete1_1 == 1)
                {
                    mis.mis_complete1_1 = 1;
                }

                if(mission_11 == true)
                {
                    door_active.SetActive(true);
                }
            // A trigger that sets the first counter to 6 skips saving, so the values stored
            // earlier stay in PlayerPrefs.
            if (mission_complete1 != 6)
            {
                // The full current state is saved, not only the fields this trigger changed.
                PlayerPrefs.SetInt("Mission", mis.mis_complete1);
                PlayerPrefs.SetInt("Mission2", mis.mis_complete2);
                PlayerPrefs.SetInt("Mission3", mis.mis_complete3);
                PlayerPrefs.SetInt("Mission4", mis.mis_complete1_1);
                PlayerPrefs.Save();
            }

            // progression achievements
            if (mission_complete1 == 1) Cp67Achievements.Unlock("ACH_CASE_STARTED");
            // Keyed on this trigger's settings rather than the stored state, so re-entering calls
            // Unlock again.
            if (shlem_complete) Cp67Achievements.Unlock("ACH_HELMET");
            if (chip_complete) Cp67Achievements.Unlock("ACH_CHIP");
            if (mission_complete2 == 2) Cp67Achievements.Unlock("ACH_ALL_DRONES");

        }

        
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            dialog_system dialog = GetComponent<dialog_system>();
            // >= lets an index past the end still finish.
            if (finish == 1 && dialog.numberDialog >= dialog.message.Length)
            {
                SceneManager.LoadScene("End1");
            }
            if (finish == 2 && dialog.numberDialog >= dialog.message.Length)
            {
                SceneManager.LoadScene("End2");
            }

        }
    }
}
