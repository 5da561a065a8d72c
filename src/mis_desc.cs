/*
 * Shows a mission description while a collider tagged Player_camera is inside this trigger,
 * choosing the Russian or English message at entry.
 */
using UnityEngine;
using TMPro;

public class mis_desc : MonoBehaviour
{
    public GameObject Text_obj;
    public TMP_Text text;
    public string message;
    public string message_eng;
    public int mission;
    bool active = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // While inside, the text object is reactivated each frame, so other code hiding it is
        // undone until exit.
        if(active == true){
            Text_obj.SetActive(true);
        }
    }

    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Player_camera"){
            Text_obj.SetActive(true);
            // Language is read only on entry.
            if(langue_setting.langue == 0){
                text.text = message;
            }else{
                text.text = message_eng;
            }
            active = true;
        }
    }
    void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == "Player_camera"){
            Text_obj.SetActive(false);
            active = false;
        }
    }
}
