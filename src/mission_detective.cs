/*
 * Runs two steps of mission 1, selected by mission_number and submission_number. In step 1, the
 * Player entering shows reshetka and hides otverka_obj. In step 2, while the Player stays and this
 * object's dialog_system is on page 1, reshetka_obj is hidden. Leaving deactivates this object
 * once otverka_obj is inactive.
 */
using UnityEngine;

public class mission_detective : MonoBehaviour
{
    public bool otvertka;
    public GameObject reshetka;
    public GameObject otverka_obj;
    public GameObject reshetka_obj;
    public int mission_number;
    public int submission_number;
    // Start is called before the first frame update
    void Start()
    {
        if(mission_number == 1 && submission_number == 1){
            reshetka.SetActive(false);
            otverka_obj.SetActive(true);
            reshetka_obj.SetActive(true);
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Player"){
            if(mission_number == 1 && submission_number == 1){
                reshetka.SetActive(true);
                otverka_obj.SetActive(false);
            }
        }
    }
    void OnTriggerStay(Collider other){
        if(other.gameObject.tag == "Player"){
            if(mission_number == 1 && submission_number == 2){
                // Step 2 needs a dialog_system component on the same object.
                if(gameObject.GetComponent<dialog_system>().numberDialog == 1){
                   reshetka_obj.SetActive(false); 
                }
            }
        }
    }
    void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == "Player"){
            // In step 1 this holds after any entry, so the zone works once.
            if(otverka_obj.activeSelf == false){
                gameObject.SetActive(false);
            }
        }
    }
}
