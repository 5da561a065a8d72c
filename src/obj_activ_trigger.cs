using UnityEngine;

/// <summary>
/// Shows the aim marker only while the player camera's collider is inside this trigger.
/// </summary>
public class obj_activ_trigger : MonoBehaviour
{
    public GameObject pricel;
    // Start is called before the first frame update
    void Start()
    {
        // Hidden at start so it only appears after an enter event.
        pricel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player_camera")
        {
            pricel.SetActive(true);

            

        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player_camera")
        {
            pricel.SetActive(false);



        }
    }
}
