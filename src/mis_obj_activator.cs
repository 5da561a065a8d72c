/*
 * Turns one of two light objects on each frame according to the first mission counter read from
 * the missions object. A flagged trigger zone can also raise the siren flag on the warbase
 * object's copy of this component.
 */
using UnityEngine;

public class mis_obj_activator : MonoBehaviour
{
    public GameObject missions;
    public GameObject svet1;
    public GameObject svet2;
    public bool sirena;
    public bool activator;
    public GameObject warbase;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        mission_complete mission = missions.GetComponent<mission_complete>();
        if (mission.mis_complete1 == 5)
        {
            svet1.SetActive(true);
            svet2.SetActive(false);
       }
    
        // The second light needs counter 6 and the sirena flag; at 6 without sirena neither branch
        // runs, so both lights keep their previous state.
        if (mission.mis_complete1 == 6 && sirena == true)
        {
            svet1.SetActive(false);
            svet2.SetActive(true);
        }
      
      
     
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && activator == true)
        {
            warbase.GetComponent<mis_obj_activator>().sirena = true;
           

        }
    }
}
