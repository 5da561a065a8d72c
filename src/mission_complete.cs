/*
 * Derives which mission markers and dialogs are visible from four progress counters and a drone
 * count, rechecking every frame. Start hides all markers but the first. For a loaded game with a
 * saved "Mission" key, it also reads the counters and drones from PlayerPrefs. Other scripts
 * change this state through the public fields; for example, dialog_system_car adds drones and
 * raises drons_text.
 */
using UnityEngine;
using TMPro;

public class mission_complete : MonoBehaviour
{
    public GameObject mis1;
    public GameObject mis2;
    public GameObject mis3;
    public GameObject mis4;
    public GameObject mis5;
    public GameObject mis6;
    public GameObject mis7;
    public GameObject mis8;
    public GameObject mis9;
    public GameObject mis9_nocomplete;
    public GameObject mis9_complete;
    public GameObject mis10;
    public GameObject mis10_nocomplete;
    public GameObject mis10_complete;
    public GameObject mis11;
    public GameObject mis12;
    public GameObject mis12_2;
    public GameObject final;
    public GameObject text_dron;
    
    public bool shlem;
    public bool chip;
    public bool drons_text = false;

    public int mis_complete1;
    public int mis_complete2;
    public int mis_complete3;
    public int mis_complete1_1;

    public GameObject noshlem_dialog;
    public GameObject nochip_dialog;
    public GameObject mission11_complete;

    public int drons;
    public int drons_mis1;
    public int drons_mis2;

    public GameObject tramplin;

    float s;
    // Start is called before the first frame update
    void Start()
    {
        mis1.SetActive(true);
        mis2.SetActive(false);
        mis3.SetActive(false);
        mis4.SetActive(false);
        mis5.SetActive(false);
        mis6.SetActive(false);
        mis7.SetActive(false);
        mis8.SetActive(false);
        mis9.SetActive(false);
        mis10.SetActive(false);
        mis11.SetActive(false);
        mis12.SetActive(false);
        text_dron.SetActive(false);
        tramplin.SetActive(false);
        // On a fresh game the counters keep their inspector values.
        if(PlayerPrefs.HasKey("Mission") && save_and_load.game_load == 1){
            mis_complete1 = PlayerPrefs.GetInt("Mission");
            mis_complete2 = PlayerPrefs.GetInt("Mission2");
            mis_complete3 = PlayerPrefs.GetInt("Mission3");
            mis_complete1_1 = PlayerPrefs.GetInt("Mission4");
            drons = PlayerPrefs.GetInt("Drons");
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        // Unlocks use "at least" checks and these markers are not turned off here, so they
        // accumulate as mis_complete1 grows; only mis12_2 at 6 and final below 6 are hidden again.
        if(mis_complete1 >= 1){
            mis3.SetActive(true);
            mis2.SetActive(true);
        }
        if(mis_complete1 >= 1 && mis_complete1_1 == 1){
            mis4.SetActive(true);
        }
        if(mis_complete1 >= 2){
            mis6.SetActive(true);
        }
        if(mis_complete1 >= 3 && mis_complete3 == 2){
            mis8.SetActive(true);
        }
        if(mis_complete1 >= 4){
            mis11.SetActive(true);
        }
        if(mis_complete1 == 5){
            mis12.SetActive(true);
            mis12_2.SetActive(true);
            tramplin.SetActive(true);
        }
        if(mis_complete1 == 6){
            mis12_2.SetActive(false);
        }
        if(mis_complete2 >= 1){
            mis9.SetActive(true);
            // Complete and not-complete markers for the first drone goal are exclusive.
            if(drons >= drons_mis1){
                mis9_nocomplete.SetActive(false);
                mis9_complete.SetActive(true);
            }else{
                mis9_nocomplete.SetActive(true);
                mis9_complete.SetActive(false);
            }
        }
        if(mis_complete2 >= 2){
            mis10.SetActive(true);
            if(drons >= drons_mis2){
                mis10_nocomplete.SetActive(false);
                mis10_complete.SetActive(true);
            }else{
                mis10_nocomplete.SetActive(true);
                mis10_complete.SetActive(false);
            }
        }
        // Reaching the second goal promotes mis_complete2 to 2. With drons_mis1 5, drons_mis2 10,
        // drons 10 and mis_complete2 1, this sets 2 and hides mis9's markers; mis10 then shows
        // from the next frame, since its check above already ran.
        if(drons >= drons_mis2 && mis_complete2 >= 1){
            mis_complete2 = 2;
            mis9_complete.SetActive(false);
            mis9_nocomplete.SetActive(false);
        }else{
            // Otherwise mis10's complete marker is kept hidden.
            mis10_complete.SetActive(false);
        }
        // Below the first goal, mis10's pending marker is hidden too.
        if(drons < drons_mis1){
            mis10_nocomplete.SetActive(false);
        }
        if(mis_complete3 >= 0 && mis_complete1 >= 2){
            mis5.SetActive(true);
        }
        if(mis_complete3 >= 1 && mis_complete2 >= 1){
            mis7.SetActive(true);
        }
        // final follows mis_complete1 both ways.
        if(mis_complete1 >= 6){
            final.SetActive(true);
        }
        if(mis_complete1 < 6){
            final.SetActive(false);
        }
        // Exactly one of the three helmet and chip outcomes is chosen. The completion marker shows
        // only while mis_complete1 is below 5 and is otherwise left as it was.
        if(shlem == false){
            noshlem_dialog.SetActive(true);
            nochip_dialog.SetActive(false);
            mission11_complete.SetActive(false);
        }
        if(shlem == true && chip == false){
            noshlem_dialog.SetActive(false);
            nochip_dialog.SetActive(true);
            mission11_complete.SetActive(false);
        }
        if(shlem == true && chip == true){
            noshlem_dialog.SetActive(false);
            nochip_dialog.SetActive(false);
            if(mis_complete1 < 5){
               mission11_complete.SetActive(true);
            }
        }
        // The drone notice stays up for 5 seconds of game time from when drons_text is raised;
        // raising it again during that time does not restart the count.
        if(drons_text == true){
            text_dron.SetActive(true);
            s += Time.deltaTime;
            if(s >= 5.0f){
                text_dron.SetActive(false);
                drons_text = false;
                s = 0;
            }
        }
    }
}
