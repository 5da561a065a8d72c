using UnityEngine;

/// <summary>
/// Turns the trigger object off while this object is inside a safe_zone and back on when it leaves.
/// </summary>
public class enemy_deactiv : MonoBehaviour
{
    public GameObject trigger;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
     private void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "safe_zone"){
            trigger.SetActive(false);
        }
    }
    private void OnTriggerExit(Collider other) {
        if(other.gameObject.tag == "safe_zone"){
            trigger.SetActive(true);
        }
    }
}
