/*
 * Runs a paged dialog for a trigger zone entered on foot or by car. OnTriggerStay shows the
 * current page from the list picked by langue_setting.langue and arms the Return key, Update
 * advances the page on Return, and OnTriggerExit hides the box and disarms it. The page index
 * survives leaving, so re-entering resumes on the same page. When the index passes the last page
 * the box hides and, with remove_dialog, the whole zone deactivates; a dron zone first adds one to
 * the drone count in mission_complete.
 */
using UnityEngine;
using TMPro;

public class dialog_system_car : MonoBehaviour
{
    /// <summary>
    /// Page index into message or messageeng; read by both Update and OnTriggerStay, and reset only
    /// through dialog_restart.
    /// </summary>
    public int numberDialog;
    public string[] message;
    public string[] messageeng;
    public GameObject text;
    public TMP_Text text_dialog;
    public bool remove_dialog = true;
    /// <summary>
    /// True only while a tagged collider stays inside; gates the Return key.
    /// </summary>
    private bool trigger;
    public bool dron;
    public GameObject [] targets;
    public bool target_deactive = true;
    public GameObject camera_start;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // While that static flag holds, the index is forced to 0 every frame, so pages cannot
        // advance.
        if(dialog_restart.restart == true){
            numberDialog = 0;
        }
        if(trigger == true){
            if( Input.GetKeyDown(KeyCode.Return)){
                // With three pages, Return on page 2 makes the index 3: nothing is written and the
                // box hides.
                numberDialog++;
                if(langue_setting.langue == 0){
                    if(numberDialog < message.Length){
                        text_dialog.text = message[numberDialog];
                    }
                    // Past the last page the dialog box hides; with remove_dialog the trigger
                    // object is deactivated too, so it fires once (a drone dialog on the next stay
                    // step, once the drone is counted).
                    if(numberDialog >= message.Length){
                        text.SetActive(false);
                        if(remove_dialog == true && dron == false){
                            gameObject.SetActive(false);
                        }
                    }
                }else{
                    if(numberDialog < messageeng.Length){
                        text_dialog.text = messageeng[numberDialog];
                    }
                    if(numberDialog >= messageeng.Length){
                        text.SetActive(false);
                        if(remove_dialog == true && dron == false){
                            gameObject.SetActive(false);
                        }
                    }
                }
            }         
        }
       
    }
    private void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Player" || other.gameObject.tag == "car_player"){
            text.SetActive(true);
        }
        // Driving in with the car clears each listed target's P block and sets block_car, which
        // keeps the distance displays off; it needs camera_start to carry target_mission.
        if(other.gameObject.tag == "car_player" && target_deactive == true){
            // camera_start's target_mission is written inside the loop, so an empty targets array
            // leaves it untouched.
            foreach (GameObject g in targets)
            {
                target_menu target = g.GetComponent<target_menu>();
                target.block_rasst = false;
                target.block_car = true;
                target.rasst = false;
                camera_start.GetComponent<target_mission>().active_rasst = false;
            }
        }
    }
    /// <summary>
    /// The page index is not reset here.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == "Player" || other.gameObject.tag == "car_player"){
            text.SetActive(false);
            trigger = false;
        }
    }
    private void OnTriggerStay(Collider other) {
        if(other.gameObject.tag == "Player" || other.gameObject.tag == "car_player"){
            if(langue_setting.langue == 0){
                // Past the last page on a stay step, a dron zone counts once (dron is cleared
                // right after). The box then hides again, which also keeps a finished zone that is
                // not removed from reopening.
                if(numberDialog >= message.Length){
                    if(dron == true){
                        mission_complete check_mission = FindObjectOfType<mission_complete>();
                        check_mission.drons = check_mission.drons + 1;
                        check_mission.drons_text = true;
                        dron = false;
                    }
                    text.SetActive(false);
                    if(remove_dialog == true){
                        gameObject.SetActive(false);
                    }
                }
                if(numberDialog < message.Length){
                text_dialog.text = message[numberDialog];
                }
                trigger = true;
            }else{
                // Same steps for the English list; the two lists may differ in length, so the end
                // is checked against the list in use.
                if(numberDialog >= messageeng.Length){
                    if(dron == true){
                        mission_complete check_mission = FindObjectOfType<mission_complete>();
                        check_mission.drons = check_mission.drons + 1;
                        check_mission.drons_text = true;
                        dron = false;
                    }
                    text.SetActive(false);
                    if(remove_dialog == true){
                        gameObject.SetActive(false);
                    }
                }
                if(numberDialog < messageeng.Length){
                    text_dialog.text = messageeng[numberDialog];
                }
                trigger = true;
            }       
        }
    }
}
