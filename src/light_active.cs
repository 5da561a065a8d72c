/*
 * Keeps light_obj on only while a collider tagged camera_light is inside this trigger; a
 * camera_light or camera_on collider leaving turns it off.
 */
using UnityEngine;

public class light_active : MonoBehaviour
{
    public GameObject light_obj;
    bool active = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame the light is forced off unless active, overriding any other code that turns
        // it on.
        if(active == false){
            light_obj.SetActive(false);
        }
    }
    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "camera_light"){
            light_obj.SetActive(true);
            active = true;
        }
    }
    void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == "camera_light"){
            light_obj.SetActive(false);
            active = false;
        }
        if(other.gameObject.tag == "camera_on"){
            light_obj.SetActive(false);
            active = false;
        }
    }
}
