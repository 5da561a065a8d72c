using UnityEngine;

/// <summary>
/// Entering as the Player swaps dialog1 for dialog2.
/// </summary>
public class local_mission : MonoBehaviour
{
    public GameObject dialog1;
    public GameObject dialog2;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Player"){
            dialog1.SetActive(false);
            dialog2.SetActive(true);
        }
    }
}
